/*
 * Holds a non-empty search term lowercased with invariant rules. Null or empty input throws
 * `ArgumentNullException`.
 */
using System;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class SearchExpression
	{
		public string Value { get; }

		public SearchExpression(string searchExpression)
		{
			if (string.IsNullOrEmpty(searchExpression))
			{
				throw new ArgumentNullException("searchExpression");
			}
			Value = searchExpression.ToLowerInvariant();
		}
	}
}
