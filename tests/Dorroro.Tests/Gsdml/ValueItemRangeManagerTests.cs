using System.IO;
using Velteza.Gsdml.ValueItemRanges;
using Xunit;

namespace Dorroro.Tests.Gsdml
{
    public class ValueItemRangeManagerTests
    {
        /// <summary>
        /// Relative to the test's working directory, so the data file has to be copied to the
        /// output folder.
        /// </summary>
        private static readonly string File = Path.Combine("Data", "Gsdml", "ValueItemRanges.xml");

        [Fact]
        public void RangeTableGivesEachAssignContentItsRange()
        {
            var manager = new ValueItemRangeManager(File);

            // RangeValues keys follow the range values of one range: PT100 has two, keyed 0 and 1.
            var ranges = manager.RangeAssignments["MeasType"];
            Assert.Equal("PT100", ranges[7].RangeID);
            Assert.Equal(new[] { 0, 1 }, ranges[7].RangeValues.Keys);
            Assert.Equal(850, ranges[7].RangeValues[0].MaxValue);
            Assert.Equal(-405.4, ranges[7].RangeValues[1].MinLimitValue);
            // An unknown range id still assigns the content, with an empty range.
            Assert.Empty(ranges[9].RangeValues);

            var assignment = manager.ParameterAssignments.Assignments["E-Kanal 0"];
            Assert.Equal(new[] { "Channel 0 measuring type/measuring range" }, assignment.Channels);
            Assert.Equal(new[] { "Channel 0 temperature unit" }, assignment.TemperatureUnits);
        }

        [Fact]
        public void MissingRangeTableGivesEmptyTables()
        {
            // A file that does not exist gives empty tables rather than an exception.
            var manager = new ValueItemRangeManager(Path.Combine("Data", "Gsdml", "none.xml"));

            Assert.Empty(manager.RangeAssignments);
            Assert.Empty(manager.ParameterAssignments.Assignments);
        }
    }
}
