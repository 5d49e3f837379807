/*
 * One search hit, holding its file, the header data copied from its document, the text around it
 * and its anchor id. `Address` joins file and anchor with "#" to point at the marked span.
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

		public string Address => File + "#" + Anchor;
	}
}
