/*
 * Turns one match location into an HtmlSearchResult. File path and header data are copied from the
 * document, and the text before and after the match is cut down to word-based snippets of about 50
 * characters each.
 */
namespace Dorroro.Gui.Common.HelpSearch
{
    using System;
    using System.Collections.Generic;

    public class HtmlSearchResultBuilder
    {
        public HtmlSearchResult Build(SearchExpression expression, DorroroHtmlDocument dorroroHtmlDocument, string anchor, string startText, string endText, string searchedWord)
        {
            var result = new HtmlSearchResult()
            {
                File = dorroroHtmlDocument.Path,
                SearchExpression = searchedWord,
                Anchor = anchor,
                HeaderNumber = dorroroHtmlDocument.HeaderNumber,
                Header = dorroroHtmlDocument.Header,
                StartSnippet = this.ExtractStartSnippet(startText, 50),
                EndSnippet = this.ExtractEndSnippet(endText, 50)
            };

            return result;
        }

        private string ExtractStartSnippet(string start, int length) 
        {
            // Words are collected from the end backwards so the snippet finishes right at the
            // match. Each word adds its length plus one to str, and once str reaches length no
            // further words are taken.
            string[] startArr = start.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            string str = string.Empty;
            List<string> temp = new List<string>();
            for (int i = startArr.Length - 1; i >= 0; i--) 
            {
                if (str.Length < length)
                {
                    string s = startArr[i].Trim();
                    str = str + " " + s;
                    temp.Insert(0, s); 
                }
            }
            str = string.Join(" ", temp);
            // Everything up to the last '>' is leftover tag markup from the raw HTML, so only the
            // text after it is kept.
            if (str.Contains(">")) 
            {
                int index = str.LastIndexOf(">", StringComparison.Ordinal) + 1;
                str = str.Substring(index, str.Length - index);
            }
            // Splitting on spaces dropped any trailing space, so it is put back to keep the gap
            // before the matched word.
            if (start.EndsWith(" "))
            {
                str += " ";
            }
            return str;
        }

        private string ExtractEndSnippet(string end, int length)
        {
            // This mirrors the start snippet: words are taken forwards and the text is cut at the
            // first '<'. For example, "foo bar</p> baz" becomes "foo bar".
            string[] endArr = end.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            List<string> temp = new List<string>();
            string str = string.Empty;
            for (int i = 0; i < endArr.Length; i++)
            {
                if (str.Length < length)
                {
                    string s = endArr[i].Trim();
                    str = str + " " + s;
                    temp.Add(s);
                }
            }
            str = string.Join(" ", temp);
            if (str.Contains("<")) 
            {
                str = str.Substring(0, str.IndexOf("<", StringComparison.Ordinal));
            }
            // The leading space lost in splitting is restored so the snippet stays apart from the
            // match.
            if (end.StartsWith(" "))
            {
                str =" " + str;
            }
            return str;
        }
    }
}
