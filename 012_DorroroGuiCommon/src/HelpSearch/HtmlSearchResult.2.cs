/*
 * A mutable record for one help search hit, holding its file, header, the text snippets around the
 * match, and its anchor.
 */
namespace Dorroro.Gui.Common.HelpSearch
{
    public class HtmlSearchResult
    {
        public string File { get; set; }

        public float HeaderNumber { get; set; }

        public string Header { get; set; }
 
        public string StartSnippet { get; set; }

        public string EndSnippet { get; set; }

        public string SearchExpression { get; set; }

        public string Anchor { get; set; }

        /// <summary>
        /// Joins File and Anchor into a fragment address; File "p.html" and Anchor "a3" give
        /// "p.html#a3".
        /// </summary>
        public string Address { get { return File + "#" + Anchor; } }
    }
}
