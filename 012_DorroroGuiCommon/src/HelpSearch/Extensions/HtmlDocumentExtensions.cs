/*
 * Returns every element with the given name at any depth below the document root.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
namespace Dorroro.Gui.Common.HelpSearch.Extensions
{
	public static class HtmlDocumentExtensions
	{
		public static IEnumerable<HtmlAgilityPack.HtmlNode> GetNodes(this HtmlAgilityPack.HtmlDocument doc, string nodeName)
		{
			return doc.DocumentNode.Descendants(nodeName);
		}
	}
}
