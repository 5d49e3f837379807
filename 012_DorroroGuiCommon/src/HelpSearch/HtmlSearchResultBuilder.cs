/*
 * Builds a search result from one hit and trims the decoded text before and after it into short
 * snippets for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class HtmlSearchResultBuilder
	{
		public HtmlSearchResult Build(SearchExpression expression, DorroroHtmlDocument dorroroHtmlDocument, string anchor, string startText, string endText, string searchedWord)
		{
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
		/// Walks words backward from the hit, adding whole words until the built string reaches 50
		/// characters; the check runs before each word, so the last word may overshoot. It then
		/// drops everything up to the last "&gt;" and restores a trailing space. Example:
		/// "&lt;p&gt;Open the port " becomes "Open the port ". Empty text gives an empty snippet.
		/// </summary>
		private string ExtractStartSnippet(string start, int length = 50)
		{
			string[] words = start.Split(new string[1]
			{
				" "
			}, StringSplitOptions.RemoveEmptyEntries);
			string snippet = string.Empty;
			List<string> list = new List<string>();
			for (int i = words.Length - 1; i >= 0; i--)
			{
				if (snippet.Length >= length)
				{
					break;
				}
				string word = words[i].Trim();
				snippet = snippet + " " + word;
				list.Insert(0, word);
			}
			snippet = string.Join(" ", list);
			if (snippet.Contains(">"))
			{
				int snippetStart = snippet.LastIndexOf(">", StringComparison.Ordinal) + 1;
				snippet = snippet.Substring(snippetStart, snippet.Length - snippetStart);
			}
			if (start.EndsWith(" "))
			{
				snippet += " ";
			}
			return snippet;
		}

		/// <summary>
		/// Mirrors the start snippet: it walks words forward, cuts at the first "&lt;" and restores
		/// a leading space. Example: " settings.&lt;/p&gt;" becomes " settings.".
		/// </summary>
		private string ExtractEndSnippet(string end, int length = 50)
		{
			string[] words = end.Split(new string[1]
			{
				" "
			}, StringSplitOptions.RemoveEmptyEntries);
			List<string> list = new List<string>();
			string snippet = string.Empty;
			for (int i = 0; i < words.Length; i++)
			{
				if (snippet.Length >= length)
				{
					break;
				}
				string word = words[i].Trim();
				snippet = snippet + " " + word;
				list.Add(word);
			}
			snippet = string.Join(" ", list);
			if (snippet.Contains("<"))
			{
				snippet = snippet.Substring(0, snippet.IndexOf("<", StringComparison.Ordinal));
			}
			if (end.StartsWith(" "))
			{
				snippet = " " + snippet;
			}
			return snippet;
		}
	}
}
