/*
 * Turns user input into at most one term, kept whole with its spaces. Empty input, or input under
 * three characters, gives an empty list, except that a Chinese ("zh") UI culture accepts any
 * non-empty input.
 */
using System.Collections.Generic;
using System.Globalization;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class SearchExpressionBuilder
	{
		public IEnumerable<SearchExpression> Build(string searchExpressionString)
		{
			if (!string.IsNullOrEmpty(searchExpressionString) && (searchExpressionString.Length >= 3 || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("zh", System.StringComparison.InvariantCultureIgnoreCase)))
			{
				return new List<SearchExpression>
				{
					new SearchExpression(searchExpressionString)
				};
			}
			return new List<SearchExpression>();
		}
	}
}
