namespace Dorroro.Gui.Common.HelpSearch
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Dorroro.Common.Extensions;

    /// <summary>
    /// Searches a working copy of the help in the temp folder, never the originals. Matches are
    /// wrapped in spans with ids and highlighted through a generated stylesheet.
    /// </summary>
    public class SearchHelpManager
    {
        private readonly DirectoryInfo pathToTemp;
        private readonly DirectoryInfo pathToHelp;
        private readonly string highlightedColor = "#FFFFB4"; //RGB for very light yellow
        private readonly string selectedColor = "#F7B914"; //RGB for orange
        private readonly string foregroundColor = "#000000";
        private readonly string cssStyleName = "AnchorCssStyle.css";
        
        public SearchHelpManager(DirectoryInfo pathToHelp, DirectoryInfo pathToTemp)
        {
            if (pathToHelp == null)
            {
                throw new ArgumentNullException("pathToHelp");
            }
            if (pathToTemp == null)
            {
                throw new ArgumentNullException("pathToTemp");
            }
            this.pathToHelp = pathToHelp;
            this.pathToTemp = pathToTemp;
        }

        /// <summary>
        /// Remove all files in temp folder.
        /// </summary>
        public void EmptyTemp() 
        {
            this.pathToTemp.DeleteContent();
        }

        /// <summary>
        /// This is an exhausted search. 
        /// </summary>
        /// <param name="expressions">a list of search expressions</param>
        /// <returns>an IEnumerable of results</returns>
        public IEnumerable<HtmlSearchResult> SearchInHelp(IList<SearchExpression> expressions) 
        {
            var result = new List<HtmlSearchResult>();
            // The temp folder is wiped and refilled on every search, so earlier anchors and edits
            // are lost.
            this.pathToTemp.DeleteContent();
            this.pathToHelp.CopyContentTo(this.pathToTemp);

            var dorroroHelp = new DorroroHelp(this.pathToTemp);
            dorroroHelp.RemoveReadOnlyFlags();
            dorroroHelp.LoadHtmlDocuments();

            // Numbering starts at 0 for each search and keeps counting across all documents and
            // expressions, so every id is unique within one search.
            var anchorFactory = new AnchorFactory("searchResultAnchor", 0);

            //order by sections numbers
            foreach (var document in dorroroHelp.HelpHtmlDocuments.Where(d => !string.IsNullOrEmpty(d.Header)).OrderBy(d => d.HeaderNumber)) 
            {
                // Documents without a header are skipped. The rest are handled in ascending
                // section number, which is also the order of the results.
                document.AddCssLink(this.cssStyleName);
                document.HideScrollbars();
                foreach (var expression in expressions) 
                {
                    var node = document.HtmlDocument.DocumentNode;
                    // Entities are decoded before matching, so text stored as "a&amp;b" can match
                    // "a&b". Non-breaking spaces are turned into spaces. The raw markup is cut
                    // alongside and is what gets written back, so its entities stay as they were.
                    var rawString = node.InnerHtml;
                    var htmlString = rawString.Replace("&nbsp;", " ").Replace("&quot;", "\"").Replace("&amp;", "&");
                    string newHtml = string.Empty;
                    // Each match is cut off the remaining text, so the loop always moves forward
                    // and matches never overlap.
                    var index = htmlString.IndexOf(expression.Value, StringComparison.InvariantCultureIgnoreCase);
                    while (index != -1)
                    {
                        var first = htmlString.Substring(0, index);
                        var rawIndex = this.GetRawLength(rawString, index);
                        newHtml += rawString.Substring(0, rawIndex);
                        var second = htmlString.Substring(index, expression.Value.Length);
                        var rawSecond = rawString.Substring(rawIndex, this.GetRawLength(rawString.Substring(rawIndex), expression.Value.Length));
                        // An id is taken even for rejected matches, so the ids in the results can
                        // have gaps.
                        var anchor = anchorFactory.GetNextAnchor();
                        htmlString = htmlString.Substring(index + expression.Value.Length);
                        rawString = rawString.Substring(rawIndex + rawSecond.Length);

                        if (this.IsResultValid(htmlString)) 
                        {
                            newHtml = newHtml + "<span id=" + anchor + ">" + rawSecond + "</span>";
                            var builder = new HtmlSearchResultBuilder();
                            result.Add(builder.Build(expression, document, anchor, first, htmlString, second)); //adding result
                        }
                        else 
                        {
                            newHtml += rawSecond;
                        }
                        index = htmlString.IndexOf(expression.Value, StringComparison.InvariantCultureIgnoreCase);
                    }
                    newHtml += rawString;

                    // The next expression searches this rewritten markup.
                    node.InnerHtml = newHtml;
                }
                //save changes
                document.Save();
            }

            // The stylesheet is regenerated from all results, replacing any earlier one.
            HighlightResults(result);
            return result;
        }

        /// <summary>
        /// This method deletes css generated for highlighting.
        /// </summary>
        public void DeleteCss() 
        {
            var file = Path.Combine(this.pathToTemp.FullName, this.cssStyleName);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// This method creates a css and sets it in available documents.
        /// Everything that was created somewhere before will be overwritten.
        /// </summary>
        /// <param name="results">search results to highlight</param>
        public void HighlightResults(IEnumerable<HtmlSearchResult> results)
        {
            // Overwrites the stylesheet: a rule hiding page overflow, then one highlight rule per
            // result anchor.
            var sw = File.CreateText(Path.Combine(this.pathToTemp.FullName, this.cssStyleName));
            sw.WriteLine("html{overflow:hidden;}");

            foreach (var result in results) 
            {
                var line = "span#" + result.Anchor + " { background-color: " + this.highlightedColor + "; color: " + this.foregroundColor + "; }";
                sw.WriteLine(line);
            }
            sw.Close();
        }

        /// <summary>
        /// Select one result and remove selection from the others.
        /// </summary>
        /// <param name="result">result to select</param>
        public void HighlightSelectedResult(HtmlSearchResult result) 
        {
            // Rewrites the stylesheet line by line. A line in the selected colour goes back to the
            // plain highlight, and this result's line gets the selected colour. Without a
            // stylesheet, one is created holding only this result.
            var file = Path.Combine(this.pathToTemp.FullName, this.cssStyleName);
            if (File.Exists(file))
            {
                var css = File.ReadAllText(file);
                StringBuilder sb = new StringBuilder();
                foreach (var line in css.Split('\n'))
                {
                    var cssLine = line;
                    var anchor = this.GetAnchor(cssLine);
                    if (cssLine.Contains(this.selectedColor)) 
                    {
                        cssLine = "span#" + anchor + " { background-color: " + this.highlightedColor + "; color: " + this.foregroundColor + "; }";
                    }
                    if (string.Equals(anchor, result.Anchor, StringComparison.InvariantCulture)) 
                    {
                        cssLine = "span#" + result.Anchor + " { background-color: " + this.selectedColor + "; }";
                    }
                    sb.AppendLine(cssLine);
                }
                File.WriteAllText(file, sb.ToString());
            }
            else 
            {
                this.HighlightResults(new List<HtmlSearchResult>() 
                {
                    result
                });
            }
        }

        private string GetAnchor(string line) 
        {
            // The prefix must match the name SearchInHelp passes to AnchorFactory. A line without
            // an anchor yields an empty string.
            Regex regex = new Regex("(searchResultAnchor\\d*)");
            var m = regex.Match(line);
            return m.Value;
        }

        /// <summary>
        /// Length of the start of the raw markup that decodes to the first decodedLength characters
        /// of the searched text; "&amp;nbsp;", "&amp;quot;" and "&amp;amp;" each decode to one.
        /// </summary>
        private int GetRawLength(string rawHtml, int decodedLength)
        {
            return Regex.Match(rawHtml, "^(?:&nbsp;|&quot;|&amp;|[\\s\\S]){" + decodedLength + "}").Length;
        }

        /// <summary>
        /// Valid when the next '&lt;' comes at or before the next '&gt;', with -1 standing for
        /// absent. An empty rest, meaning a match at the very end, is rejected.
        /// </summary>
        private bool IsResultValid(string nextString) 
        {
            if (string.IsNullOrEmpty(nextString)) return false;
            var firstBracket = nextString.IndexOf("<",StringComparison.InvariantCultureIgnoreCase);
            var lastBracket = nextString.IndexOf(">",StringComparison.InvariantCultureIgnoreCase);
            return firstBracket <= lastBracket;
        }
    }
}
