using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// Adds the ET200MP tables for resistance, resistance thermometer and thermocouple channels.
    /// Codes hold the measurement type in the high byte and the range in the low byte, as in
    /// ET200SPAllowedRanges.
    /// </summary>
    public class ET200MPAllowedRanges
    {
        /// <summary>
        /// Both dictionaries are held as passed; the table is added straight away.
        /// </summary>
        public ET200MPAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            CreateMeasurementTypes();
        }

        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }

        public void CreateMeasurementTypes()
        {
            CreateMeasurementTypeRangeRtdTc();
        }

        /// <summary>
        /// A name missing from Ranges gives an empty Range, as in ET200SAllowedRanges.
        /// </summary>
        private Range GetRange(string key)
        {
            return Ranges.TryGetValue(key, out Range range) ? range : new Range();
        }

        private void CreateMeasurementTypeRangeRtdTc()
        {
            var db = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                // Resistance, 4-wire (type 4).
                { 0x0401, GetRange("150 Ω") },
                { 0x0402, GetRange("300 Ω") },
                { 0x0403, GetRange("600 Ω") },
                { 0x0404, GetRange("3000 Ω") },
                { 0x0405, GetRange("6000 Ω") },
                // Resistance thermometer, 4-wire (type 6): standard and climate ranges.
                { 0x0602, GetRange("Pt x00 Cl") },
                { 0x0603, GetRange("Pt x00 St") },
                { 0x0608, GetRange("Ni x00 Cl") },
                { 0x0609, GetRange("Ni x00 St") },
                // Thermocouple (type 7).
                { 0x0700, GetRange("Type B") },
                { 0x0701, GetRange("Type N") },
                { 0x0702, GetRange("Type E") },
                { 0x0703, GetRange("Type R, S") },
                { 0x0704, GetRange("Type R, S") },
                { 0x0705, GetRange("Type J") },
                { 0x0706, GetRange("Type L") },
                { 0x0707, GetRange("Type T") },
                { 0x0708, GetRange("Type K") },
                { 0x0709, GetRange("Type U") },
                { 0x070A, GetRange("Type C") },
            };

            RangeDatabase.Add("Measurement type/range", db);
        }
    }
}
