using System;
using System.Collections.Generic;
using System.Linq;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class HtmlSearchResultBuilder
	{
		public HtmlSearchResult Build(SearchExpression expression, DorroroHtmlDocument dorroroHtmlDocument, string anchor, string startText, string endText, string searchedWord)
		{
			// SearchExpression holds the hit as it appears in the page, with its original case,
			// not the lower-cased expression.
			return new HtmlSearchResult
			{
				File = dorroroHtmlDocument.Path,
				SearchExpression = searchedWord,
				Anchor = anchor,
				HeaderNumber = dorroroHtmlDocument.HeaderNumber,
				Header = dorroroHtmlDocument.Header,
				StartSnippet = ExtractStartSnippet(startText),
				EndSnippet = ExtractEndSnippet(endText)
			};
		}

		/// <summary>
		/// Takes whole words backwards from the hit until at least 50 characters are gathered. It
		/// can overshoot by one word. Everything up to the last '&gt;' is dropped so tag text stays
		/// out, and a trailing space is kept so the snippet joins the hit.
		/// </summary>
		private string ExtractStartSnippet(string start, int length = 50)
		{
			string[] array = start.Split(new string[1]
			{
				" "
			}, StringSplitOptions.RemoveEmptyEntries);
			string text = string.Empty;
			List<string> list = new List<string>();
			// The counter adds a space per word, so "a b" counts as 4 characters.
			for (int num = array.Length - 1; num >= 0; num--)
			{
				if (text.Length >= length)
				{
					break;
				}
				string text2 = array[num].Trim();
				text = text + " " + text2;
				list.Insert(0, text2);
			}
			text = string.Join(" ", list);
			if (text.Contains(">"))
			{
				int num2 = text.LastIndexOf(">", StringComparison.Ordinal) + 1;
				text = text.Substring(num2, text.Length - num2);
			}
			if (start.EndsWith(" "))
			{
				text += " ";
			}
			return text;
		}

		/// <summary>
		/// Mirror of the start snippet. It takes words forward, cuts at the first '&lt;' and
		/// restores a leading space.
		/// </summary>
		private string ExtractEndSnippet(string end, int length = 50)
		{
			string[] array = end.Split(new string[1]
			{
				" "
			}, StringSplitOptions.RemoveEmptyEntries);
			List<string> list = new List<string>();
			string text = string.Empty;
			for (int i = 0; i < array.Length; i++)
			{
				if (text.Length >= length)
				{
					break;
				}
				string text2 = array[i].Trim();
				text = text + " " + text2;
				list.Add(text2);
			}
			text = string.Join(" ", list);
			if (text.Contains("<"))
			{
				text = text.Substring(0, text.IndexOf("<", StringComparison.Ordinal));
			}
			if (end.StartsWith(" "))
			{
				text = " " + text;
			}
			return text;
		}
	}
}
