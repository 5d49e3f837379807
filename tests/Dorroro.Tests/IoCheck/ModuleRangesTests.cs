using System.Collections.Generic;
using System.IO;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.IoCheckerControls.ViewModels.Parameters;
using Velteza.Gsdml.ValueItemRanges;
using Velteza.Gsdml.ValueItemRanges.Domain;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    public class ModuleRangesTests
    {
        private static readonly string File = Path.Combine("Data", "Gsdml", "ValueItemRanges.xml");

        [Fact]
        public void MeasuringRangeOfTheChannelModeLimitsTheTemperatureUnitsAndScalesTheValue()
        {
            var manager = new ValueItemRangeManager(File);
            var mode = new ModuleParameter { TextId = "Channel 0 measuring type/measuring range", ValueItemTarget = "MeasType", Value = 7 };
            // The ranges of a parameter come from the range table by its value item, as the GSDML range manager assigns them.
            mode.Ranges = new Dictionary<int, IValueItemRange>(manager.RangeAssignments[mode.ValueItemTarget]);
            var unit = new ModuleParameter
            {
                TextId = "Channel 0 temperature unit",
                AllowedValues = new Dictionary<string, string> { { "°C", "0" }, { "°F", "1" }, { "K", "2" } },
                Value = "2"
            };
            var record = new ConfigurationRecord();
            record.Parameters.Add(mode);
            record.Parameters.Add(unit);
            var module = new Module { ConfigurationRecords = new ModuleConfigurationRecords() };
            module.ConfigurationRecords.Records.Add(record);

            new ParameterAllowedValuesAssigner(manager) { RangeParser = manager }.SetAllowedTemperatureUnits(module, mode);

            // PT100 has values in °C and °F only: Kelvin is no longer offered and the unit moves to °C.
            Assert.True(unit.HasLimitedAllowedValues);
            Assert.Equal(new[] { "°C", "°F" }, unit.LimitedAllowedValues.Keys);
            Assert.Equal("0", unit.Value);

            // Raw units of the channel scale into the selected unit and are clamped to its limits.
            var range = mode.Ranges[7];
            Assert.Equal(425, range.GetValue(4250), 6);
            range.SelectedRange = 1;
            Assert.Equal("°F", range.ValueName);
            Assert.Equal(1832, range.GetValue(30000));
            Assert.True(range.IsOutOfRange);
        }
    }
}
