/*
 * Fills a caller-supplied lookup of per-code range tables. The constructor stores the outer
 * database and a label-to-Range dictionary, then CreateMeasurementTypes builds three integer-code
 * tables and adds each one to the database under its own string key. Every table entry is resolved
 * through GetRange, which reads Ranges, so Ranges must be set before any table is built. The
 * string keys used here differ from the one ET200AlAllowedRanges adds, so both classes can fill
 * the same database. Building twice into the same database throws, because each table is stored
 * with Dictionary.Add.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dorroro.IoModuleRanges
{
    public class ET200proAllowedRanges
    {
        /// <summary>
        /// The constructor fills RangeDatabase as a side effect. A null ranges throws at the first
        /// GetRange call. A null rangeDatabase throws at the first Add, after that table's lookups
        /// have already run.
        /// </summary>
        public ET200proAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            // Both assignments must come before CreateMeasurementTypes, because GetRange reads
            // Ranges and each builder writes into RangeDatabase.
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            CreateMeasurementTypes();
        }

        /// <summary>
        /// The outer key names a table and the inner key is an integer code. This is the caller's
        /// own dictionary object, so tables added here are visible to the caller directly.
        /// </summary>
        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        /// <summary>
        /// Maps text labels such as "4..20 mA" to Range values and is read only through GetRange.
        /// Reassigning it after construction affects only tables built afterwards.
        /// </summary>
        public Dictionary<string, Range> Ranges { get; set; }

        /// <summary>
        /// This method is public, but a second call on the same RangeDatabase throws
        /// ArgumentException at the first Add, because that table's key is already present. The
        /// tables after it are then not added either. Apart from that, the order of the three calls
        /// does not matter, since each one uses a distinct key.
        /// </summary>
        public void CreateMeasurementTypes()
        {
            CreateMeasurementTypeArea();
            CreateMeasurementTypeArea2();
            CreateOutputTypeArea();
        }

        /// <summary>
        /// Returns the Range stored under a label, or a default-constructed Range when the label is
        /// absent, so a table is still built with every code present. The missing label is never
        /// added to Ranges, so each further lookup repeats the message. For example, if "Pt x00 Cl"
        /// were absent, building the first table would show one message for every entry that uses
        /// that label.
        /// </summary>
        private Range GetRange(string key)
        {
            if (!Ranges.TryGetValue(key, out var range))
            {
                range = new Range();
                // MessageBox.Show is modal, so the table build pauses until the user dismisses it.
                MessageBox.Show("Key " + key + " is missing!");
            }
            return range;
        }

        /// <summary>
        /// Builds the largest table, with codes listed in Cl/St label pairs grouped into blocks.
        /// Many codes share one label: 2048, 18432, 10240, 6144 and 14336 all resolve to "Pt x00
        /// Cl", and 1026, 1282 and 1538 all resolve to "150 Ω".
        /// </summary>
        private void CreateMeasurementTypeArea()
        {
            // The collection initializer calls Add for each entry, so a repeated integer code
            // would throw ArgumentException before the table reaches RangeDatabase. All GetRange
            // lookups, and any missing-label messages, happen here, before the Add below.
            var measurementTypeArea = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                { 1026, GetRange("150 Ω") },
                { 1028, GetRange("300 Ω") },
                { 1030, GetRange("600 Ω") },
                { 1031, GetRange("3000 Ω") },

                { 1282, GetRange("150 Ω") },
                { 1284, GetRange("300 Ω") },
                { 1286, GetRange("600 Ω") },
                { 1287, GetRange("3000 Ω") },

                { 1538, GetRange("150 Ω") },
                { 1540, GetRange("300 Ω") },
                { 1542, GetRange("600 Ω") },
                { 1543, GetRange("3000 Ω") },

                { 2048, GetRange("Pt x00 Cl") },
                { 2050, GetRange("Pt x00 St") },
                { 18432, GetRange("Pt x00 Cl") },
                { 18434, GetRange("Pt x00 St") },
                { 10240, GetRange("Pt x00 Cl") },
                { 10242, GetRange("Pt x00 St") },
                { 6144, GetRange("Pt x00 Cl") },
                { 6146, GetRange("Pt x00 St") },
                { 14336, GetRange("Pt x00 Cl") },
                { 14338, GetRange("Pt x00 St") },

                { 2055, GetRange("Pt x00 Cl") },
                { 2059, GetRange("Pt x00 St") },
                { 18439, GetRange("Pt x00 Cl") },
                { 18443, GetRange("Pt x00 St") },
                { 10247, GetRange("Pt x00 Cl") },
                { 10251, GetRange("Pt x00 St") },
                { 6151, GetRange("Pt x00 Cl") },
                { 6155, GetRange("Pt x00 St") },
                { 14343, GetRange("Pt x00 Cl") },
                { 14347, GetRange("Pt x00 St") },

                { 2056, GetRange("Pt x00 Cl") },
                { 2052, GetRange("Pt x00 St") },
                { 18440, GetRange("Pt x00 Cl") },
                { 18436, GetRange("Pt x00 St") },
                { 10248, GetRange("Pt x00 Cl") },
                { 10244, GetRange("Pt x00 St") },
                { 6152, GetRange("Pt x00 Cl") },
                { 6148, GetRange("Pt x00 St") },
                { 14344, GetRange("Pt x00 Cl") },
                { 14340, GetRange("Pt x00 St") },

                { 2057, GetRange("Pt x00 Cl") },
                { 2053, GetRange("Pt x00 St") },
                { 18441, GetRange("Pt x00 Cl") },
                { 18437, GetRange("Pt x00 St") },
                { 10249, GetRange("Pt x00 Cl") },
                { 10245, GetRange("Pt x00 St") },
                { 6153, GetRange("Pt x00 Cl") },
                { 6149, GetRange("Pt x00 St") },
                { 14345, GetRange("Pt x00 Cl") },
                { 14341, GetRange("Pt x00 St") },

                { 34817, GetRange("Ni x00 Cl") },
                { 34819, GetRange("Ni x00 St") },
                { 38913, GetRange("Ni x00 Cl") },
                { 38915, GetRange("Ni x00 St") },
                { 34829, GetRange("Ni x00 Cl") },
                { 34828, GetRange("Ni x00 St") },
                { 38925, GetRange("Ni x00 Cl") },
                { 38924, GetRange("Ni x00 St") },
                { 34833, GetRange("Ni x00 Cl") },
                { 34832, GetRange("Ni x00 St") },
                { 38929, GetRange("Ni x00 Cl") },
                { 38928, GetRange("Ni x00 St") },
                { 34835, GetRange("Ni x00 Cl") },
                { 34834, GetRange("Ni x00 St") },
                { 38931, GetRange("Ni x00 Cl") },
                { 38930, GetRange("Ni x00 St") },
                { 34826, GetRange("Ni x00 Cl") },
                { 34822, GetRange("Ni x00 St") },
                { 38922, GetRange("Ni x00 Cl") },
                { 38918, GetRange("Ni x00 St") },

                { 2304, GetRange("Pt x00 Cl") },
                { 2306, GetRange("Pt x00 St") },
                { 18688, GetRange("Pt x00 Cl") },
                { 18690, GetRange("Pt x00 St") },
                { 10496, GetRange("Pt x00 Cl") },
                { 10498, GetRange("Pt x00 St") },
                { 6400, GetRange("Pt x00 Cl") },
                { 6402, GetRange("Pt x00 St") },
                { 14592, GetRange("Pt x00 Cl") },
                { 14594, GetRange("Pt x00 St") },

                { 2311, GetRange("Pt x00 Cl") },
                { 2315, GetRange("Pt x00 St") },
                { 18695, GetRange("Pt x00 Cl") },
                { 18699, GetRange("Pt x00 St") },
                { 10503, GetRange("Pt x00 Cl") },
                { 10507, GetRange("Pt x00 St") },
                { 6407, GetRange("Pt x00 Cl") },
                { 6411, GetRange("Pt x00 St") },
                { 14599, GetRange("Pt x00 Cl") },
                { 14603, GetRange("Pt x00 St") },

                { 2312, GetRange("Pt x00 Cl") },
                { 2308, GetRange("Pt x00 St") },
                { 18696, GetRange("Pt x00 Cl") },
                { 18692, GetRange("Pt x00 St") },
                { 10504, GetRange("Pt x00 Cl") },
                { 10500, GetRange("Pt x00 St") },
                { 6408, GetRange("Pt x00 Cl") },
                { 6404, GetRange("Pt x00 St") },
                { 14600, GetRange("Pt x00 Cl") },
                { 14596, GetRange("Pt x00 St") },

                { 2313, GetRange("Pt x00 Cl") },
                { 2309, GetRange("Pt x00 St") },
                { 18697, GetRange("Pt x00 Cl") },
                { 18693, GetRange("Pt x00 St") },
                { 10505, GetRange("Pt x00 Cl") },
                { 10501, GetRange("Pt x00 St") },
                { 6409, GetRange("Pt x00 Cl") },
                { 6405, GetRange("Pt x00 St") },
                { 14601, GetRange("Pt x00 Cl") },
                { 14597, GetRange("Pt x00 St") },

                { 35073, GetRange("Ni x00 Cl") },
                { 35075, GetRange("Ni x00 St") },
                { 39169, GetRange("Ni x00 Cl") },
                { 39171, GetRange("Ni x00 St") },
                { 35085, GetRange("Ni x00 Cl") },
                { 35084, GetRange("Ni x00 St") },
                { 39181, GetRange("Ni x00 Cl") },
                { 39180, GetRange("Ni x00 St") },
                { 35089, GetRange("Ni x00 Cl") },
                { 35088, GetRange("Ni x00 St") },
                { 39185, GetRange("Ni x00 Cl") },
                { 39184, GetRange("Ni x00 St") },
                { 35091, GetRange("Ni x00 Cl") },
                { 35090, GetRange("Ni x00 St") },
                { 39187, GetRange("Ni x00 Cl") },
                { 39186, GetRange("Ni x00 St") },
                { 35082, GetRange("Ni x00 Cl") },
                { 35078, GetRange("Ni x00 St") },
                { 39178, GetRange("Ni x00 Cl") },
                { 39174, GetRange("Ni x00 St") },

                { 3840, GetRange("Pt x00 Cl") },
                { 3842, GetRange("Pt x00 St") },
                { 20224, GetRange("Pt x00 Cl") },
                { 20226, GetRange("Pt x00 St") },
                { 12032, GetRange("Pt x00 Cl") },
                { 12034, GetRange("Pt x00 St") },
                { 7936, GetRange("Pt x00 Cl") },
                { 7938, GetRange("Pt x00 St") },
                { 16128, GetRange("Pt x00 Cl") },
                { 16130, GetRange("Pt x00 St") },

                { 3847, GetRange("Pt x00 Cl") },
                { 3851, GetRange("Pt x00 St") },
                { 20231, GetRange("Pt x00 Cl") },
                { 20235, GetRange("Pt x00 St") },
                { 12039, GetRange("Pt x00 Cl") },
                { 12043, GetRange("Pt x00 St") },
                { 7943, GetRange("Pt x00 Cl") },
                { 7947, GetRange("Pt x00 St") },
                { 16135, GetRange("Pt x00 Cl") },
                { 16139, GetRange("Pt x00 St") },

                { 3848, GetRange("Pt x00 Cl") },
                { 3844, GetRange("Pt x00 St") },
                { 20232, GetRange("Pt x00 Cl") },
                { 20228, GetRange("Pt x00 St") },
                { 12040, GetRange("Pt x00 Cl") },
                { 12036, GetRange("Pt x00 St") },
                { 7944, GetRange("Pt x00 Cl") },
                { 7940, GetRange("Pt x00 St") },
                { 16136, GetRange("Pt x00 Cl") },
                { 16132, GetRange("Pt x00 St") },

                { 3849, GetRange("Pt x00 Cl") },
                { 3845, GetRange("Pt x00 St") },
                { 20233, GetRange("Pt x00 Cl") },
                { 20229, GetRange("Pt x00 St") },
                { 12041, GetRange("Pt x00 Cl") },
                { 12037, GetRange("Pt x00 St") },
                { 7945, GetRange("Pt x00 Cl") },
                { 7941, GetRange("Pt x00 St") },
                { 16137, GetRange("Pt x00 Cl") },
                { 16133, GetRange("Pt x00 St") },

                { 36609, GetRange("Ni x00 Cl") },
                { 36611, GetRange("Ni x00 St") },
                { 40705, GetRange("Ni x00 Cl") },
                { 40707, GetRange("Ni x00 St") },
                { 36621, GetRange("Ni x00 Cl") },
                { 36620, GetRange("Ni x00 St") },
                { 40717, GetRange("Ni x00 Cl") },
                { 40716, GetRange("Ni x00 St") },
                { 36625, GetRange("Ni x00 Cl") },
                { 36624, GetRange("Ni x00 St") },
                { 40721, GetRange("Ni x00 Cl") },
                { 40720, GetRange("Ni x00 St") },
                { 36627, GetRange("Ni x00 Cl") },
                { 36626, GetRange("Ni x00 St") },
                { 40723, GetRange("Ni x00 Cl") },
                { 40722, GetRange("Ni x00 St") },
                { 36618, GetRange("Ni x00 Cl") },
                { 36614, GetRange("Ni x00 St") },
                { 40714, GetRange("Ni x00 Cl") },
                { 40710, GetRange("Ni x00 St") }
            };

            // Example lookup: RangeDatabase["Messart/-bereich2 AI RTD E-Kanal"][2050] yields the
            // Range stored under "Pt x00 St". Lookups need this exact string, including the slash
            // and hyphen.
            RangeDatabase.Add("Messart/-bereich2 AI RTD E-Kanal", measurementTypeArea);
        }

        /// <summary>
        /// Codes 2 to 4 map to current labels and codes 6 to 9 map to voltage labels. No entry
        /// exists for 5, so looking up 5 in this table finds nothing.
        /// </summary>
        private void CreateMeasurementTypeArea2()
        {
            var measurementTypeArea = new Dictionary<int, Range>
            {
                { 2, GetRange("0..20 mA") },
                { 3, GetRange("4..20 mA") },
                { 4, GetRange("± 20 mA") },

                { 6, GetRange("± 5 V") },
                { 7, GetRange("1..5 V") },
                { 8, GetRange("0..10 V") },
                { 9, GetRange("± 10 V") },
            };

            // Example lookup: RangeDatabase["Messbereich AI"][7] is the Range stored under "1..5
            // V".
            RangeDatabase.Add("Messbereich AI", measurementTypeArea);
        }

        /// <summary>
        /// Builds a table keyed by small codes, in which 195 and 196 both resolve to "Type R, S".
        /// Like the other builders, its Add throws if this key is already in RangeDatabase.
        /// </summary>
        private void CreateMeasurementTypeArea3()
        {
            var measurementTypeArea = new Dictionary<int, Range>
            {
                { 0, GetRange("deactivated") },
                { 64, GetRange("± 80 mV") },
                { 192, GetRange("Type B") },
                { 194, GetRange("Type E") },
                { 197, GetRange("Type J") },
                { 200, GetRange("Type K") },
                { 198, GetRange("Type L") },
                { 193, GetRange("Type N") },
                { 195, GetRange("Type R, S") },
                { 196, GetRange("Type R, S") },
                { 199, GetRange("Type T") },
            };

            RangeDatabase.Add("Measurement type/area AI TC I-Channel", measurementTypeArea);
        }

        /// <summary>
        /// Uses the same codes as the "Messbereich AI" table except 6, which has no entry here.
        /// This table therefore offers "0..20 mA", "4..20 mA", "± 20 mA", "1..5 V", "0..10 V" and
        /// "± 10 V", but not "± 5 V".
        /// </summary>
        private void CreateOutputTypeArea()
        {
            var measurementTypeArea = new Dictionary<int, Range>
            {
                { 2, GetRange("0..20 mA") },
                { 3, GetRange("4..20 mA") },
                { 4, GetRange("± 20 mA") },

                { 7, GetRange("1..5 V") },
                { 8, GetRange("0..10 V") },
                { 9, GetRange("± 10 V") },
            };

            // CreateMeasurementTypes adds this table last, so it is never added when either
            // earlier Add throws.
            RangeDatabase.Add("Output area AO", measurementTypeArea);
        }
    }
}
