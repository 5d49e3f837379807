using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// Adds the ranges that the allowed-range tables name beyond those of ET200SRanges, in the
    /// same S7 scaling: bipolar spans on ±27648 units, unipolar spans on 0..27648, thermocouples
    /// at 10 units per degree.
    /// </summary>
    public class ET200SPRanges
    {
        /// <summary>
        /// Fills the passed dictionary in place; it must not hold any of these names yet.
        /// </summary>
        public ET200SPRanges(Dictionary<string, Range> ranges)
        {
            Ranges = ranges;
            CreateRanges();
        }

        public Dictionary<string, Range> Ranges { get; set; }

        public void CreateRanges()
        {
            SetInputRanges();
            SetResistance();
            SetThermocouples();
        }

        public void SetInputRanges()
        {
            Add("± 25 mV", "mV", -25, 0, 25, -27648, 27648);
            Add("± 50 mV", "mV", -50, 0, 50, -27648, 27648);
            Add("± 250 mV", "mV", -250, 0, 250, -27648, 27648);
            Add("± 500 mV", "mV", -500, 0, 500, -27648, 27648);
            Add("± 1 V", "V", -1, 0, 1, -27648, 27648);
            Add("0..2 V", "V", 0, 0, 2, 0, 27648);
            Add("0..10 V", "V", 0, 0, 10, 0, 27648);
            Add("± 3.2 mA", "mA", -3.2, 0, 3.2, -27648, 27648);
            Add("± 10 mA", "mA", -10, 0, 10, -27648, 27648);
            Add("0..10 mA", "mA", 0, 0, 10, 0, 27648);
        }

        public void SetResistance()
        {
            Add("6000 Ω", "Ω", 0, 0, 6000, 0, 27648);
            Add("10000 Ω", "Ω", 0, 0, 10000, 0, 27648);
        }

        public void SetThermocouples()
        {
            Range range = new Range("Type U");
            range.AddRange(0, "°C", -200, 0, 600, -2000, 6000, -273.15, 1000000, true);
            range.AddRange(1, "°F", -328, 0, 1112, -3280, 11120, -459.67, 1000000, true);
            Ranges.Add(range.RangeID, range);
        }

        private void Add(string rangeId, string valueName, double minValue, double zeroValue, double maxValue, int minUnits, int maxUnits)
        {
            Range range = new Range(rangeId);
            range.AddRange(valueName, minValue, zeroValue, maxValue, minUnits, maxUnits, true);
            Ranges.Add(range.RangeID, range);
        }
    }
}
