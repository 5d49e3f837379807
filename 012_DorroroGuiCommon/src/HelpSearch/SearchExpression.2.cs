/*
 * Wraps a non-empty search term and stores it lower-cased using invariant rules; null or empty
 * input throws ArgumentNullException.
 */
namespace Dorroro.Gui.Common.HelpSearch
{
    using System;

    public class SearchExpression
    {
        public SearchExpression(string searchExpression)
        {
            if (string.IsNullOrEmpty(searchExpression))
            {
                throw new ArgumentNullException("searchExpression");
            }
            this.Value = searchExpression.ToLowerInvariant();
        }

        public string Value { get; private set; }
    }
}
