using System.Linq;
using Dorroro.IoModuleRanges;
using Xunit;

namespace Dorroro.Tests.IoModuleRanges
{
    public class RangeParserTests
    {
        public RangeParserTests()
        {
            MessageBoxStandIn.Register();
        }

        [Fact]
        public void ParameterValueGivesItsAllowedRange()
        {
            // As GsdmlManager builds it and GsdmlParameterParser looks a value item up.
            var parser = new RangeParser("ranges.xml");

            var table = parser.GetRangeAssignments()["Measurement type/area AI U I-Channel"];
            var range = table[6];

            Assert.Equal("± 5 V", range.RangeID);
            Assert.Equal("V", range.ValueName);
            Assert.Equal(-5, range.MinValue);
            Assert.Equal(5, range.MaxValue);
            Assert.Equal(2.5, range.GetValue(13824));
            Assert.Equal(13824, range.GetUnits(2.5));
            Assert.Contains("Channel 3 Measure type/range", parser.GetParameterAssignments()["I-channel 3"].Channels);
        }

        [Fact]
        public void MissingKeysAreNotFound()
        {
            var parser = new RangeParser();

            Assert.False(parser.RangeAssignments.ContainsKey("Measurement type/area AI X I-Channel"));
            Assert.False(parser.RangeAssignments["Meas:type/range5"].TryGetValue(1, out _));
            // Code 0 is "deactivated", a range without values.
            var deactivated = parser.RangeAssignments["Meas:type/range5"][0];
            Assert.Equal("deactivated", deactivated.RangeID);
            Assert.Equal(string.Empty, deactivated.ValueName);
            Assert.Equal(0, deactivated.MaxValue);
        }

        [Fact]
        public void EveryTableNamesAKnownRange()
        {
            var parser = new RangeParser();

            var unknown = parser.RangeAssignments
                .SelectMany(t => t.Value.Select(e => t.Key + " " + e.Key + " " + e.Value.RangeID))
                .Where(e => e.EndsWith("not supported"))
                .ToList();

            Assert.Empty(unknown);
            Assert.Same(parser.Ranges["4..20 mA"], parser.RangeAssignments["Measurement type/area AI I I-Channel"].Values.First(r => r.RangeID == "4..20 mA"));
        }

        [Theory]
        [InlineData(27648, 20, false)]
        [InlineData(0, 4, false)]
        [InlineData(29000, 20.78, true)]
        [InlineData(13824, 12, false)]
        public void UnitsTurnIntoValuesWithOutOfRangeCheck(double units, double value, bool outOfRange)
        {
            var range = new RangeParser().Ranges["4..20 mA"];

            Assert.Equal(value, range.GetValue(units), 2);
            Assert.Equal(outOfRange, range.IsOutOfRange);
        }

        [Fact]
        public void LimitedRangesClampAndSelectTheirUnit()
        {
            var range = new Range("Pt");
            range.AddRange(0, "°C", -200, 0, 850, -2000, 8500, -273.15, 1000, false);
            range.AddRange(1, "°F", -328, 0, 1562, -3280, 15620, -459.67, 2000, false);

            Assert.Equal(-273.15, range.GetValue(-30000));
            Assert.True(range.IsOutOfRange);
            Assert.Equal(85, range.GetValue(851));

            range.SelectedRange = 1;
            Assert.Equal("°F", range.ValueName);
            Assert.Equal(1562, range.GetValue(15620));
            Assert.Equal(1, range.GetUnits(0.1));
        }
    }
}
