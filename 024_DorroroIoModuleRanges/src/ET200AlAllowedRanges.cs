/*
 * Builds one integer-code table of Range values and adds it to a database the caller supplies. The
 * constructor stores that database and a label-to-Range dictionary, then CreateMeasurementTypes
 * looks up each code's label through GetRange and stores the finished table under a single string
 * key. That key differs from every key ET200proAllowedRanges adds, so one database can be passed
 * to both classes.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dorroro.IoModuleRanges
{
    public class ET200AlAllowedRanges
    {
        public ET200AlAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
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
        }

        /// <summary>
        /// When a label is absent, this returns a default-constructed Range and shows a modal
        /// message. The label is not added to Ranges, so every later entry that uses it shows the
        /// message again.
        /// </summary>
        private Range GetRange(string key)
        {
            if (!Ranges.TryGetValue(key, out var range))
            {
                range = new Range();
                MessageBox.Show("Key " + key + " is missing!");
            }
            return range;
        }

        private void CreateMeasurementTypeArea()
        {
            // Several codes share one label: 771 and 515 both resolve to "4..20 mA", and 1537 and
            // 1281 both resolve to "150 Ω". The collection initializer calls Add for each entry,
            // so a repeated code would throw before the table is stored.
            var measurementTypeArea = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                { 266, GetRange("1..5 V") },

                { 267, GetRange("0..10 V") },

                { 771, GetRange("4..20 mA") },
                { 514, GetRange("0..20 mA") },
                { 515, GetRange("4..20 mA") },

                { 1537, GetRange("150 Ω") },
                { 1538, GetRange("300 Ω") },
                { 1281, GetRange("150 Ω") },
                { 1282, GetRange("300 Ω") },
                { 2304, GetRange("Pt x00 Cl") },
                { 2306, GetRange("Pt x00 St") },
                { 6400, GetRange("Pt x00 Cl") },
                { 6402, GetRange("Pt x00 St") },
                { 10496, GetRange("Pt x00 Cl") },
                { 10498, GetRange("Pt x00 St") },
                { 14592, GetRange("Pt x00 Cl") },
                { 14594, GetRange("Pt x00 St") },
                { 18688, GetRange("Pt x00 Cl") },
                { 18690, GetRange("Pt x00 St") },
                { 35073, GetRange("Ni x00 Cl") },
                { 35075, GetRange("Ni x00 St") },
                { 39169, GetRange("Ni x00 Cl") },
                { 39171, GetRange("Ni x00 St") },

                { 2048, GetRange("Pt x00 Cl") },
                { 2050, GetRange("Pt x00 St") },
                { 6144, GetRange("Pt x00 Cl") },
                { 6146, GetRange("Pt x00 St") },
                { 10240, GetRange("Pt x00 Cl") },
                { 10242, GetRange("Pt x00 St") },
                { 14336, GetRange("Pt x00 Cl") },
                { 14338, GetRange("Pt x00 St") },
                { 18432, GetRange("Pt x00 Cl") },
                { 18434, GetRange("Pt x00 St") },
                { 34817, GetRange("Ni x00 Cl") },
                { 34819, GetRange("Ni x00 St") },
                { 38913, GetRange("Ni x00 Cl") },
                { 38915, GetRange("Ni x00 St") }
            };

            // Dictionary.Add throws ArgumentException if this key is already present. Constructing
            // this class twice on the same database, or calling CreateMeasurementTypes a second
            // time, therefore fails here.
            RangeDatabase.Add("Measurement type/-area TempCoeff", measurementTypeArea);
        }
    }
}
