namespace Dorroro.Gui.Common.HelpSearch.Extensions
{
    using System.Collections.Generic;
    using HtmlAgilityPack;

    public static class HtmlDocumentExtensions
    {
        /// <summary>
        /// Getter for nodes which match given name. 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        public static IEnumerable<HtmlNode> GetNodes(this HtmlDocument doc, string nodeName)
        {
            // Matches by element name at any depth below the document root. The sequence is
            // evaluated lazily.
            return doc.DocumentNode.Descendants(nodeName);
        }
    }
}
