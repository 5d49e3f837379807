using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// Adds the ET200SP analog tables to the range database. A code holds the measurement type in
    /// its high byte and the range in its low byte, as in ET200SPHAAllowedRanges: 514 (0x0202) is
    /// a 4-wire current channel on 0..20 mA.
    /// </summary>
    public class ET200SPAllowedRanges
    {
        /// <summary>
        /// Both dictionaries are held as passed; the tables are added straight away, so Ranges
        /// must already hold the named ranges.
        /// </summary>
        public ET200SPAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            CreateMeasurementTypes();
        }

        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }

        public void CreateMeasurementTypes()
        {
            CreateMeasurementTypeArea();
            CreateOutputTypeArea();
        }

        /// <summary>
        /// A name missing from Ranges gives an empty Range, as in ET200SAllowedRanges.
        /// </summary>
        private Range GetRange(string key)
        {
            return Ranges.TryGetValue(key, out Range range) ? range : new Range();
        }

        private void CreateMeasurementTypeArea()
        {
            var db = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                // Voltage (type 1).
                { 0x0101, GetRange("± 50 mV") },
                { 0x0102, GetRange("± 80 mV") },
                { 0x0103, GetRange("± 250 mV") },
                { 0x0104, GetRange("± 500 mV") },
                { 0x0105, GetRange("± 1 V") },
                { 0x0107, GetRange("± 2.5 V") },
                { 0x0108, GetRange("± 5 V") },
                { 0x0109, GetRange("± 10 V") },
                { 0x010A, GetRange("1..5 V") },
                { 0x010B, GetRange("0..10 V") },
                // Current, 4-wire transducer (type 2) and 2-wire transducer (type 3).
                { 0x0202, GetRange("0..20 mA") },
                { 0x0203, GetRange("4..20 mA") },
                { 0x0204, GetRange("± 20 mA") },
                { 0x0303, GetRange("4..20 mA") },
            };

            RangeDatabase.Add("Measurement type/-area", db);
        }

        private void CreateOutputTypeArea()
        {
            var db = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                { 0x0109, GetRange("± 10 V out") },
                { 0x010A, GetRange("1..5 V out") },
                { 0x010B, GetRange("0..10 V") },
                { 0x0202, GetRange("0..20 mA") },
                { 0x0203, GetRange("4..20 mA out") },
                { 0x0204, GetRange("± 20 mA out") },
            };

            RangeDatabase.Add("Output type/-area", db);
        }
    }
}
