using System;
using System.IO;
using System.Linq;
using Dorroro.Gui.Common.HelpSearch;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class HelpSearchTests
    {
        [Fact]
        public void SearchMarksHitsInACopyOfTheHelpPagesWithAHeader()
        {
            var help = new DirectoryInfo(Path.Combine("Data", "GuiCommon", "Help"));
            var temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HelpSearchTests_" + Guid.NewGuid().ToString("N")));
            try
            {
                var manager = new SearchHelpManager(help, temp);
                var expressions = new SearchExpressionBuilder().Build("ADAPTER").ToList();

                var results = manager.SearchInHelp(expressions).ToList();

                // The title, the header and the paragraph of the page with a header match; the
                // page without a header is skipped.
                Assert.Equal(3, results.Count);
                Assert.All(results, r => Assert.Equal("Network adapter", r.Header));
                Assert.All(results, r => Assert.Equal(3.2f, r.HeaderNumber));
                Assert.Equal(results.Count, results.Select(r => r.Anchor).Distinct().Count());

                var marked = File.ReadAllText(Path.Combine(temp.FullName, "adapter.html"));
                Assert.Contains("<span id=" + results[0].Anchor + ">", marked);
                // Entities in attributes and text are kept as they are in the original page.
                Assert.Contains("<p title=\"Scan &quot;ports&quot;\">", marked);
                Assert.Contains("adapter</span>&nbsp;to scan with, e.g. &amp;lt;eth0&amp;gt;.</p>", marked);
                Assert.True(File.Exists(Path.Combine(temp.FullName, "AnchorCssStyle.css")));
                Assert.Empty(new SearchExpressionBuilder().Build("ad"));
            }
            finally
            {
                temp.Delete(true);
            }
        }
    }
}
