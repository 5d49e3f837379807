/*
 * Searches the help pages by copying the help folder into a temp folder and wrapping each hit in
 * the copied HTML in a span with a unique anchor id. It then writes a CSS file that colours those
 * spans. `SearchInHelp` skips pages without a header, orders the rest by header number, links each
 * to the CSS file and saves it. One anchor counter spans all pages and terms, so ids are never
 * repeated within a search. `HighlightResults` and `HighlightSelectedResult` later rewrite that
 * CSS to change colours without touching the pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using Dorroro.Common.Extensions;
using System.Text.RegularExpressions;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class SearchHelpManager
	{
		private readonly DirectoryInfo pathToTemp;

		private readonly DirectoryInfo pathToHelp;

		private readonly string highlightedColor = "#FFFFB4";

		private readonly string selectedColor = "#F7B914";

		private readonly string foregroundColor = "#000000";

		private readonly string cssStyleName = "AnchorCssStyle.css";

		public SearchHelpManager(DirectoryInfo pathToHelp, DirectoryInfo pathToTemp)
		{
			this.pathToHelp = pathToHelp ?? throw new ArgumentNullException("pathToHelp");
			this.pathToTemp = pathToTemp ?? throw new ArgumentNullException("pathToTemp");
		}

		public void EmptyTemp()
		{
			pathToTemp.DeleteContent();
		}

		public IEnumerable<HtmlSearchResult> SearchInHelp(IList<SearchExpression> expressions)
		{
			List<HtmlSearchResult> list = new List<HtmlSearchResult>();
			// Clearing first removes pages and CSS left by an earlier search; the marks are
			// written into these copies.
			pathToTemp.DeleteContent();
			pathToHelp.CopyContentTo(pathToTemp);
			DorroroHelp dorroroHelp = new DorroroHelp(pathToTemp);
			// The copies may keep the read-only flag, which would stop `Save` from overwriting
			// them.
			dorroroHelp.RemoveReadOnlyFlags();
			dorroroHelp.LoadHtmlDocuments();
			Func<DorroroHtmlDocument, bool> func = (DorroroHtmlDocument d) => !string.IsNullOrEmpty(d.Header);
			Func<DorroroHtmlDocument, float> keySelector = (DorroroHtmlDocument d) => d.HeaderNumber;
			AnchorFactory anchorFactory = new AnchorFactory("searchResultAnchor", 0u);
			// Pages whose header number did not parse have 0 and sort first.
			foreach (DorroroHtmlDocument item in (from d in dorroroHelp.HelpHtmlDocuments
			where func(d)
			orderby keySelector(d)
			select d).ToList())
			{
				// The link is the bare file name, so it resolves next to the page in the temp
				// folder, where `HighlightResults` writes the CSS.
				item.AddCssLink(cssStyleName);
				item.HideScrollbars();
				foreach (SearchExpression expression in expressions)
				{
					// `InnerHtml` is read again for each term, so later terms are searched in
					// markup that already holds the spans added for earlier ones.
					HtmlNode documentNode = item.HtmlDocument.DocumentNode;
					// Matching runs on the inner HTML, so tags and attributes are searched too.
					// It runs on a decoded copy, but the raw markup is cut alongside it and
					// written back, so these entities stay as they were in the copy.
					string remainingRawHtml = documentNode.InnerHtml;
					string remainingHtml = remainingRawHtml.Replace("&nbsp;", " ").Replace("&quot;", "\"").Replace("&amp;", "&");
					string markedHtml = string.Empty;
					int hitIndex = remainingHtml.IndexOf(expression.Value, StringComparison.InvariantCultureIgnoreCase);
					while (hitIndex != -1)
					{
						// The decoded and raw strings are cut in step so their positions stay
						// aligned. Example: raw "a&amp;b port" decodes to "a&b port"; for "port",
						// `hitIndex` is 4 and `GetRawLength` counts "a", "&amp;", "b", " " as 4
						// units, which is 8 raw characters.
						string startText = remainingHtml.Substring(0, hitIndex);
						int rawHitIndex = GetRawLength(remainingRawHtml, hitIndex);
						markedHtml += remainingRawHtml.Substring(0, rawHitIndex);
						string hitText = remainingHtml.Substring(hitIndex, expression.Value.Length);
						// The raw hit can be longer than the term when it holds an entity: "a b"
						// found in "a&nbsp;b" spans 8 raw characters.
						string rawHitText = remainingRawHtml.Substring(rawHitIndex, GetRawLength(remainingRawHtml.Substring(rawHitIndex), expression.Value.Length));
						// An id is drawn for every hit, including rejected ones, so the kept
						// anchors may skip numbers.
						string nextAnchor = anchorFactory.GetNextAnchor();
						remainingHtml = remainingHtml.Substring(hitIndex + expression.Value.Length);
						remainingRawHtml = remainingRawHtml.Substring(rawHitIndex + rawHitText.Length);
						if (IsResultValid(remainingHtml))
						{
							markedHtml = markedHtml + "<span id=" + nextAnchor + ">" + rawHitText + "</span>";
							HtmlSearchResultBuilder htmlSearchResultBuilder = new HtmlSearchResultBuilder();
							// The text after the hit passed to the builder is the whole rest of
							// the decoded document.
							list.Add(htmlSearchResultBuilder.Build(expression, item, nextAnchor, startText, remainingHtml, hitText));
						}
						else
						{
							// A hit inside a tag is copied back unchanged, without a span.
							markedHtml += rawHitText;
						}
						hitIndex = remainingHtml.IndexOf(expression.Value, StringComparison.InvariantCultureIgnoreCase);
					}
					markedHtml += remainingRawHtml;
					documentNode.InnerHtml = markedHtml;
				}
				// Saved once per page, after all terms are marked.
				item.Save();
			}
			// One CSS file holds rules for the results of every page.
			HighlightResults(list);
			return list;
		}

		public void DeleteCss()
		{
			// Removes the CSS from the temp folder; the saved pages still link to it.
			string path = Path.Combine(pathToTemp.FullName, cssStyleName);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		public void HighlightResults(IEnumerable<HtmlSearchResult> results)
		{
			// `CreateText` overwrites any earlier file. The first rule hides the page scrollbar,
			// followed by one highlight rule per result anchor.
			StreamWriter streamWriter = File.CreateText(Path.Combine(pathToTemp.FullName, cssStyleName));
			streamWriter.WriteLine("html{overflow:hidden;}");
			foreach (HtmlSearchResult result in results)
			{
				string value = "span#" + result.Anchor + " { background-color: " + highlightedColor + "; color: " + foregroundColor + "; }";
				streamWriter.WriteLine(value);
			}
			streamWriter.Close();
		}

		public void HighlightSelectedResult(HtmlSearchResult result)
		{
			string cssPath = Path.Combine(pathToTemp.FullName, cssStyleName);
			if (File.Exists(cssPath))
			{
				string cssText = File.ReadAllText(cssPath);
				StringBuilder stringBuilder = new StringBuilder();
				foreach (string line in cssText.Split('\n'))
				{
					string rule = line;
					string anchor = GetAnchor(rule);
					// The previously selected rule is reset to the highlight colour before the
					// match check, so choosing the same result again leaves it selected. The
					// selected rule sets only the background.
					if (rule.Contains(selectedColor))
					{
						rule = "span#" + anchor + " { background-color: " + highlightedColor + "; color: " + foregroundColor + "; }";
					}
					// `GetAnchor` takes the full run of digits, so `searchResultAnchor1` and
					// `searchResultAnchor12` never match each other.
					if (string.Equals(anchor, result.Anchor, StringComparison.InvariantCulture))
					{
						rule = "span#" + result.Anchor + " { background-color: " + selectedColor + "; }";
					}
					stringBuilder.AppendLine(rule);
				}
				File.WriteAllText(cssPath, stringBuilder.ToString());
			}
			else
			{
				// With no CSS file yet, one is written that gives only this result the ordinary
				// highlight colour.
				HighlightResults(new HtmlSearchResult[1]
				{
					result
				});
			}
		}

		private string GetAnchor(string line)
		{
			return Regex.Match(line, "(searchResultAnchor\\d*)").Value;
		}

		/// <summary>
		/// Length of the start of the raw markup that decodes to the first decodedLength characters
		/// of the searched text; "&amp;nbsp;", "&amp;quot;" and "&amp;amp;" each decode to one.
		/// </summary>
		private int GetRawLength(string rawHtml, int decodedLength)
		{
			// Each of the `decodedLength` units is one of the three entities or a single
			// character; for example "&nbsp;x" with 2 gives 7. When the raw text holds fewer
			// units, the match fails and 0 is returned.
			return Regex.Match(rawHtml, "^(?:&nbsp;|&quot;|&amp;|[\\s\\S]){" + decodedLength + "}").Length;
		}

		/// <summary>
		/// Accepts a hit only when the next "&lt;" comes no later than the next "&gt;", meaning it
		/// sits in text rather than inside a tag. Example: after-text " port&lt;/p&gt;" has "&lt;"
		/// at 5 and "&gt;" at 8, so it is kept. `-id"&gt;x` has "&gt;" at 4 first, so it is
		/// rejected. An empty rest is rejected, and with no "&lt;" left the hit is accepted.
		/// </summary>
		private bool IsResultValid(string nextString)
		{
			if (string.IsNullOrEmpty(nextString))
			{
				return false;
			}
			int nextOpening = nextString.IndexOf("<", StringComparison.InvariantCultureIgnoreCase);
			int nextClosing = nextString.IndexOf(">", StringComparison.InvariantCultureIgnoreCase);
			return nextOpening <= nextClosing;
		}
	}
}
