/*
 * Loads one help HTML file with HtmlAgilityPack at construction and takes its header text and
 * section number from the first heading. `AddCssLink` and `HideScrollbars` change only the
 * in-memory tree until `Save` writes it back over the same file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Dorroro.Common.Extensions;
using Dorroro.Gui.Common.HelpSearch.Extensions;
using HtmlAgilityPack;
namespace Dorroro.Gui.Common.HelpSearch
{
	public class DorroroHtmlDocument
	{
		private readonly FileInfo htmlFileInfo;

		public HtmlDocument HtmlDocument { get; }

		public float HeaderNumber { get; private set; }

		public string Header { get; private set; }

		public string Path => htmlFileInfo.FullName;

		public DorroroHtmlDocument(FileInfo htmlFileInfo)
		{
			this.htmlFileInfo = htmlFileInfo;
			HtmlDocument = new HtmlDocument();
			HtmlDocument.Load(Path);
			SetHeader();
		}

		public void AddCssLink(string cssLink)
		{
			HtmlDocument.GetNodes("head").DoToEach(delegate(HtmlNode node)
			{
				// Appended inside every head element, so a page with no head gets no link.
				node.InnerHtml = node.InnerHtml + "<link rel='stylesheet' type='text/css' href='" + cssLink + "'>";
			});
		}

		public void HideScrollbars()
		{
			HtmlDocument.GetNodes("html").DoToEach(delegate(HtmlNode node)
			{
				// Matches only a body tag written with attributes (`<body ` plus a space); a bare
				// `<body>` is left as it is.
				node.InnerHtml = node.InnerHtml.Replace("<body ", "<body style=\"overflow: hidden\" ");
			});
		}

		public void Save()
		{
			HtmlDocument.Save(Path);
		}

		/// <summary>
		/// Splits the heading text on CRLF. `h3` is tried first, and `h2` is used when `h3` is
		/// missing or yields fewer than two parts. Example: "3.2\r\nSettings" gives Header
		/// "Settings" and HeaderNumber 3.2. A single part with no `h2` present keeps Header
		/// "Settings", and the number stays 0.
		/// </summary>
		private void SetHeader()
		{
			Header = string.Empty;
			string[] array = new string[0];
			HtmlNode htmlNode = HtmlDocument.GetNodes("h3").FirstOrDefault();
			if (htmlNode != null)
			{
				array = htmlNode.InnerText.Trim().Split(new string[1]
				{
					"\r\n"
				}, StringSplitOptions.RemoveEmptyEntries);
			}
			if (array.Length < 2)
			{
				// When `h2` exists it replaces the `h3` parts even if it has fewer lines.
				htmlNode = HtmlDocument.GetNodes("h2").FirstOrDefault();
				if (htmlNode != null)
				{
					array = htmlNode.InnerText.Trim().Split(new string[1]
					{
						"\r\n"
					}, StringSplitOptions.RemoveEmptyEntries);
				}
			}
			if (array.Any())
			{
				Header = array.Last().Trim();
				if (float.TryParse(array.First(), NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
				{
					HeaderNumber = result;
				}
			}
		}
	}
}
