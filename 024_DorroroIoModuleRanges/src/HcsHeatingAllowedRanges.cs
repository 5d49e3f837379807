/*
 * Adds extra Range definitions to the shared Ranges dictionary, then builds parameter tables in
 * RangeDatabase that map integer codes to those ranges. The constructor runs AddRanges before
 * CreateMeasurementTypes because the analog and resistance tables look up keys that AddRanges
 * inserts. In the reverse order those lookups would raise the missing-key message. Other keys,
 * such as "deactivated" and the thermocouple types, must already be in Ranges.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dorroro.IoModuleRanges
{
    public class HcsHeatingAllowedRanges
    {
        public HcsHeatingAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            AddRanges();
            CreateMeasurementTypes();
        }
        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }

        /// <summary>
        /// Each Range is stored under its own RangeID, so a key already present in Ranges makes Add
        /// throw ArgumentException. The two temperature ranges each get two variants, through the
        /// overload that takes index 0 and index 1.
        /// </summary>
        public void AddRanges()
        {
            var range = new Range("Pt x00 St 1/10");
            range.AddRange(0, "°C", -200, 0, 850, -2000, 8500, -273.15, 1e+06, true);
            range.AddRange(1, "°F", -328, 0, 1562, -3280, 15620, -459.67, 1e+06, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("Pt x00 Cl 1/10");
            range.AddRange(0, "°C", -120, 0, 130, -1200, 1300, -273.15, 1e+06, true);
            range.AddRange(1, "°F", -184, 0, 266, -1840, 2660, -459.67, 1e+06, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("0..20 mA 1/100");
            range.AddRange("mA", 0, 0, 20, 0, 2000, true);
            Ranges.Add(range.RangeID, range);

            range = new Range("4..20 mA 1/100");
            range.AddRange("mA", 4, 4, 20, 400, 2000, true);
            Ranges.Add(range.RangeID, range);
        }

        /// <summary>
        /// CreateRanges runs last and adds only to Ranges, not to RangeDatabase, so none of the
        /// tables built before it refers to those keys.
        /// </summary>
        public void CreateMeasurementTypes()
        {
            CreateAiRange();
            CreateTempSensorType();
            CreateTempSensorType4W();
            CreateTempComp();
            CreateRanges();
        }

        /// <summary>
        /// A missing key shows a message box and returns a default Range, so the table still gets
        /// an entry for that code.
        /// </summary>
        private Range GetRange(string key)
        {
            if (!Ranges.TryGetValue(key, out Range range))
            {
                range = new Range();
                MessageBox.Show($"Key {key} is missing!");
            }
            return range;
        }
        private void CreateAiRange()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            ranges.Add(0, GetRange("deactivated"));
            ranges.Add(1, GetRange("0..20 mA 1/100"));
            ranges.Add(2, GetRange("4..20 mA 1/100"));
            RangeDatabase.Add("TEMP_AiRange", ranges);
        }
        private void CreateTempSensorType()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            // This table has no codes 0 and 1. In the 4-wire table, those two codes map to the
            // same resistance ranges as codes 3 and 4.
            ranges.Add(2, GetRange("deactivated"));
            ranges.Add(3, GetRange("Pt x00 St 1/10"));
            ranges.Add(4, GetRange("Pt x00 Cl 1/10"));
            ranges.Add(5, GetRange("Type J"));
            ranges.Add(6, GetRange("Type K"));
            ranges.Add(7, GetRange("Type L"));
            RangeDatabase.Add("TEMP_SensorType", ranges);
        }
        private void CreateTempSensorType4W()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            ranges.Add(0, GetRange("Pt x00 St 1/10"));
            ranges.Add(1, GetRange("Pt x00 Cl 1/10"));
            ranges.Add(2, GetRange("deactivated"));
            ranges.Add(3, GetRange("Pt x00 St 1/10"));
            ranges.Add(4, GetRange("Pt x00 Cl 1/10"));
            ranges.Add(5, GetRange("Type J"));
            ranges.Add(6, GetRange("Type K"));
            ranges.Add(7, GetRange("Type L"));
            RangeDatabase.Add("TEMP_SensorType_4W", ranges);
        }
        private void CreateTempComp()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            // This Range is built locally and put only into this table under code 2. It never goes
            // into Ranges, so no other table can look it up by key.
            Range range = new Range("Decimal Temp");
            range.AddRange("C°", -2764.8, 0, 2764.8, -27648, 27648, true);
            ranges.Add(0, GetRange("deactivated"));
            ranges.Add(1, GetRange("deactivated"));
            ranges.Add(2, range);
            RangeDatabase.Add("TEMP_TcComp", ranges);
        }
        private void CreateRanges()
        {
            // The bounds give POM_1 to POM_16 (16 entries), then VoltageL1 to VoltageL3. The last
            // loop starts at 0, giving AnalogInput_0 to AnalogInput_2.
            for (int i = 1; i < 17; i++)
            {
                Range range = new Range($"TOK_TextId_Module_POM_{i}");
                range.AddRange("%", 0, 0, 100, 0, 100, false);
                Ranges.Add(range.RangeID, range);
            }
            for (int i = 1; i < 4; i++)
            {
                Range range = new Range($"TOK_CIM_UI_VoltageL{i}");
                range.AddRange("V", 0, 0, 2764.8, 0, 27648, true);
                Ranges.Add(range.RangeID, range);
            }
            for (int i = 0; i < 3; i++)
            {
                Range range = new Range($"TOK_Voltage_AnalogInput_{i}");
                range.AddRange("V", -2764.8, 0, 2764.8, -27648, 27648, true);
                Ranges.Add(range.RangeID, range);
            }
        }
    }
}
