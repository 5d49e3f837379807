/*
 * Turns raw user input into a list holding at most one SearchExpression, or an empty list when the
 * input is null, empty or too short.
 */
namespace Dorroro.Gui.Common.HelpSearch
{
    using System.Collections.Generic;
    using System.Globalization;

    public class SearchExpressionBuilder
    {
        public IEnumerable<SearchExpression> Build(string searchExpressionString)
        {
            if (!string.IsNullOrEmpty(searchExpressionString))
            {
                // Terms shorter than three characters are accepted only when the current UI
                // culture's two-letter language code is "zh". For example, "ab" under "en" yields
                // an empty list.
                if (searchExpressionString.Length >= 3 || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("zh", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return new List<SearchExpression>
                    {
                        new SearchExpression(searchExpressionString)
                    };
                }
            }
            return new List<SearchExpression>();
        }
    }
}
