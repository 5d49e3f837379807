using System;
using System.IO;
using System.Linq;
using Dorroro.Common.Statistics;
using Dorroro.Common.Statistics.Base;
using Xunit;

namespace Dorroro.Tests.Common
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own empty folder, which Dispose
    /// deletes with its contents.
    /// </summary>
    public class StatisticsManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorroro-stats-" + Guid.NewGuid().ToString("N"));

        public StatisticsManagerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CountsAreSavedAndTheNextRunContinuesFromThem()
        {
            var first = new StatisticsManager(folder);
            first.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_IndicateDevice");
            first.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_IndicateDevice");
            first.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_EditImRecord");
            // Written to Statistics.xml in the folder, which the second manager reads on
            // construction.
            first.SaveStatisticsRecordsFromCurrentRun();

            var second = new StatisticsManager(folder);
            second.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_IndicateDevice");

            Assert.Equal(Path.Combine(folder, "Statistics.xml"), second.StatisticsFilePath);
            var records = second.CurrentRunRecords.GeneralStatisticsRecords;
            // Two counts from the saved run plus one from this run gives 3.
            Assert.Equal(3u, records.Single(r => r.Key == "NetworkAnalysis_Online_ContextMenu_IndicateDevice").Value);
            Assert.Equal(1u, records.Single(r => r.Key == "NetworkAnalysis_Online_ContextMenu_EditImRecord").Value);
        }

        [Fact]
        public void EmptyKeysAreIgnoredKeysAreCaseSensitiveAndCountsStopAtTheMaximum()
        {
            var manager = new StatisticsManager(folder);
            // Seeded at the maximum to show that an increment does not wrap to 0.
            manager.CurrentRunRecords.GeneralStatisticsRecords.Add(new StatisticsRecord("Full", uint.MaxValue));

            manager.IncrementStatisticsRecord(string.Empty);
            manager.IncrementStatisticsRecord(null);
            manager.IncrementStatisticsRecord("Full");
            manager.IncrementStatisticsRecord("Scan");
            manager.IncrementStatisticsRecord("scan");

            var records = manager.CurrentRunRecords.GeneralStatisticsRecords;
            // Null and empty keys add no record; "Scan" and "scan" are separate keys, listed in
            // order of first use after the seeded one.
            Assert.Equal(new[] { "Full", "Scan", "scan" }, records.Select(r => r.Key));
            Assert.Equal(uint.MaxValue, records[0].Value);
        }

        [Fact]
        public void AnUnreadableFileStartsAnEmptySet()
        {
            // Malformed XML; the constructor must not throw and starts from no records.
            File.WriteAllText(Path.Combine(folder, "Statistics.xml"), "<Statistics><broken");

            var manager = new StatisticsManager(folder);

            Assert.Empty(manager.CurrentRunRecords.GeneralStatisticsRecords);
        }
    }
}
