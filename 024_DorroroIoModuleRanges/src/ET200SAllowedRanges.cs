/*
 * Builds a two-level lookup of allowed channel settings. RangeDatabase maps a parameter name to a
 * table, and each table maps integer setting codes to Range objects. The constructor keeps the two
 * dictionaries it is given and fills RangeDatabase at once, so the object is ready when
 * construction returns. Each table method resolves its entries by name through GetRange against
 * the shared Ranges dictionary. ET200SRanges creates Ranges entries from the same name strings, so
 * those entries have to be in Ranges before this constructor runs. Both dictionaries are held by
 * reference, so the caller's RangeDatabase is written to in place.
 */
using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    public class ET200SAllowedRanges
    {
        /// <summary>
        /// Outer key is a parameter name and inner key a setting code. With the default string
        /// comparer, names match only by exact, case-sensitive text, so "I-channel" and "I-Channel"
        /// (both spellings appear below) are different keys.
        /// </summary>
        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        /// <summary>
        /// Named Range definitions, normally filled by ET200SRanges. This class only reads them,
        /// through GetRange.
        /// </summary>
        public Dictionary<string, Range> Ranges { get; set; }


        /// <summary>
        /// Both arguments must be non-null, because CreateMeasurementTypes runs immediately and
        /// uses them. Every table is stored with Dictionary.Add. If rangeDatabase already holds one
        /// of these parameter names, construction stops with ArgumentException, and the tables
        /// added before that point stay in the caller's dictionary.
        /// </summary>
        public ET200SAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges) {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;

            CreateMeasurementTypes();

        }
        /// <summary>
        /// Each call adds at most one table, under a parameter name no other call uses, so the
        /// order of the calls does not change the result. The method is public, and calling it a
        /// second time on the same database throws at the first name that is already present. If
        /// any call throws, the later calls never run.
        /// </summary>
        public void CreateMeasurementTypes() {
            CreateMeasurementTypeAreaAIU();
            CreateMeasurementTypeArea2AIU();
            CreateMeasurementTypeArea3AIU();
            CreateMeasurementTypeAreaAITC();
            CreateMeasurementTypeAreaAII();
            CreateMeasurementTypeArea2AII();
            CreateMeasurementTypeArea3AII();
            CreateMeasurementTypeArea4AII();
            CreateMeasurementTypeArea5AII();
            CreateMeasurementTypeArea6AII();
            CreateMeasurementTypeArea7AII();
            CreateMeasurementTypeAreaAIRTD();
            CreateMeasurementTypeArea2AlRTD();
            CreateMeasurementTypeArea4AlRTD();
            CreateMeasurementTypeArea2AIRTD();
            CreateOutputTypeAreaAOU();
            CreateOutputTypeAreaAOI();
        }

        /// <summary>
        /// Missing names do not fail: the lookup returns a freshly constructed default Range
        /// instead. As a result, a misspelled name, or a name looked up before ET200SRanges has
        /// filled Ranges, quietly yields a placeholder entry. For example, with an empty Ranges
        /// dictionary, every code in every table gets its own new Range().
        /// </summary>
        private Range GetRange(string key) {
            if (Ranges.TryGetValue(key, out Range range)) {
                return range;
            }
            else {
                return new Range();
            }
        }

        private void CreateMeasurementTypeAreaAIU() {

            // Example: RangeDatabase["Measurement type/area AI U I-Channel"][7] returns the entry
            // looked up as "1..5 V". Code 8 is not a key in this table, so the indexer throws
            // KeyNotFoundException and TryGetValue returns false.
            var db = new Dictionary<int, Range>();

            // Code 0 is entered as "deactivated" in every table. Codes within a table need not be
            // contiguous; here they are 0, 6, 7 and 9.
            db.Add(0, GetRange("deactivated"));
            db.Add(6, GetRange("± 5 V"));
            db.Add(7, GetRange("1..5 V"));
            db.Add(9, GetRange("± 10 V"));

            // The table is stored only after it is complete. If a db.Add above threw on a repeated
            // code, this parameter name would not appear in RangeDatabase at all.
            RangeDatabase.Add("Measurement type/area AI U I-Channel", db);

        }
        private void CreateMeasurementTypeArea2AIU() {

        }
        private void CreateMeasurementTypeArea3AIU() {

            // Holds the same codes as the AI U table plus code 5 for "± 2.5 V". The parameter name
            // differs only by "area3", so both tables exist side by side.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(5, GetRange("± 2.5 V"));
            db.Add(6, GetRange("± 5 V"));
            db.Add(7, GetRange("1..5 V"));
            db.Add(9, GetRange("± 10 V"));

            RangeDatabase.Add("Measurement type/area3 AI U I-Channel", db);

        }
        private void CreateMeasurementTypeAreaAITC() {

            var db = new Dictionary<int, Range>();

            // A table maps each code to exactly one name, but one name may serve several codes.
            // Here codes 12 and 13 both resolve to "Type R, S".
            db.Add(0, GetRange("deactivated"));
            db.Add(1, GetRange("± 80 mV"));
            db.Add(6, GetRange("Type C"));
            db.Add(7, GetRange("Type T"));
            db.Add(8, GetRange("Type K"));
            db.Add(9, GetRange("Type B"));
            db.Add(10, GetRange("Type N"));
            db.Add(11, GetRange("Type E"));
            db.Add(12, GetRange("Type R, S"));
            db.Add(13, GetRange("Type R, S"));
            db.Add(14, GetRange("Type J"));
            db.Add(15, GetRange("Type L"));

            RangeDatabase.Add("Measurement type/area AI TC I-Channel", db);

        }
        private void CreateMeasurementTypeAreaAII() {

            // Only codes 0 and 3 are accepted under this parameter name; any other code is absent
            // from the table.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(3, GetRange("4..20 mA"));

            RangeDatabase.Add("Measurement type/area AI I I-Channel", db);

        }
        private void CreateMeasurementTypeArea2AII() {

        }
        private void CreateMeasurementTypeArea3AII() {

            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(2, GetRange("0..20 mA"));
            db.Add(3, GetRange("4..20 mA"));
            db.Add(4, GetRange("± 20 mA"));

            RangeDatabase.Add("Measurement type/area3 AI I I-Channel", db);

        }
        private void CreateMeasurementTypeArea4AII() {

            // Accepts the same codes, 3 and 4, as the area6 table, and each parameter name keeps
            // its own table object.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(3, GetRange("4..20 mA"));
            db.Add(4, GetRange("± 20 mA"));

            RangeDatabase.Add("Measurement type/area4 AI I I-Channel", db);

        }
        private void CreateMeasurementTypeArea5AII() {

        }
        private void CreateMeasurementTypeArea6AII() {

            // Contents match the area4 table exactly, but the entry is stored under its own name,
            // so each parameter resolves independently.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(3, GetRange("4..20 mA"));
            db.Add(4, GetRange("± 20 mA"));

            RangeDatabase.Add("Measurement type/area6 AI I I-Channel", db);

        }
        private void CreateMeasurementTypeArea7AII() {

            var db = new Dictionary<int, Range>();

            // Codes 1 and 3 both map to "4..20 mA", so either setting leads to the same name.
            db.Add(0, GetRange("deactivated"));
            db.Add(1, GetRange("4..20 mA"));
            db.Add(3, GetRange("4..20 mA"));
            db.Add(4, GetRange("± 20 mA"));

            RangeDatabase.Add("Measurement type/area7 AI I I-Channel", db);

        }
        private void CreateMeasurementTypeAreaAIRTD() {

            // Mixes resistance ranges at codes 2, 4 and 6 with thermometer names at codes 8 to 11.
            // ET200SRanges.SetThermometers defines each thermometer name with separate °C and °F
            // sub-ranges.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(2, GetRange("150 Ω"));
            db.Add(4, GetRange("300 Ω"));
            db.Add(6, GetRange("600 Ω"));
            db.Add(8, GetRange("Pt x00 Cl"));
            db.Add(9, GetRange("Ni x00 Cl"));
            db.Add(10, GetRange("Pt x00 St"));
            db.Add(11, GetRange("Ni x00 St"));

            RangeDatabase.Add("Measurement type/area AI RTD I-Channel", db);

        }
        private void CreateMeasurementTypeArea2AlRTD() {

            // The names from the AI RTD table recur here, each under several codes; for example,
            // "Pt x00 Cl" sits at 128, 144 and 240. Entries are added in no numeric order, and
            // lookups by key do not depend on insertion order.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(128, GetRange("Pt x00 Cl"));
            db.Add(129, GetRange("Ni x00 Cl"));
            db.Add(130, GetRange("Pt x00 St"));
            db.Add(131, GetRange("Ni x00 St"));
            db.Add(144, GetRange("Pt x00 Cl"));
            db.Add(145, GetRange("Ni x00 Cl"));
            db.Add(146, GetRange("Pt x00 St"));
            db.Add(147, GetRange("Ni x00 St"));
            db.Add(240, GetRange("Pt x00 Cl"));
            db.Add(241, GetRange("Ni x00 Cl"));
            db.Add(242, GetRange("Pt x00 St"));
            db.Add(243, GetRange("Ni x00 St"));
            db.Add(66, GetRange("150 Ω"));
            db.Add(68, GetRange("300 Ω"));
            db.Add(70, GetRange("600 Ω"));
            db.Add(82, GetRange("150 Ω"));
            db.Add(84, GetRange("300 Ω"));
            db.Add(86, GetRange("600 Ω"));
            db.Add(98, GetRange("150 Ω"));
            db.Add(100, GetRange("300 Ω"));
            db.Add(102, GetRange("600 Ω"));

            // The key is spelled "2Al" with a lower-case "I-channel", unlike the "AI … I-Channel"
            // keys. Callers must use this exact text to find the table.
            RangeDatabase.Add("Measurement type/area 2Al RTD I-channel", db);

        }
        private void CreateMeasurementTypeArea4AlRTD() {

            // A subset of the 2Al table: codes 240 to 243 and 98, 100 and 102 carry the same names
            // there.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(240, GetRange("Pt x00 Cl"));
            db.Add(241, GetRange("Ni x00 Cl"));
            db.Add(242, GetRange("Pt x00 St"));
            db.Add(243, GetRange("Ni x00 St"));
            db.Add(98, GetRange("150 Ω"));
            db.Add(100, GetRange("300 Ω"));
            db.Add(102, GetRange("600 Ω"));

            RangeDatabase.Add("Measurement type/area 4Al RTD I-channel", db);

        }
        private void CreateMeasurementTypeArea2AIRTD() {

            // The largest table, with codes up to 51471 and many distinct codes sharing each name.
            // Dictionary.Add throws on a repeated key, so each code may appear only once in this
            // list. Otherwise the constructor stops and this table is never stored.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(1538, GetRange("150 Ω"));
            db.Add(1540, GetRange("300 Ω"));
            db.Add(1542, GetRange("600 Ω"));
            // "3000 Ω" is referenced only by this table, at codes 1543, 1287 and 1031.
            db.Add(1543, GetRange("3000 Ω"));
            db.Add(1282, GetRange("150 Ω"));
            db.Add(1284, GetRange("300 Ω"));
            db.Add(1286, GetRange("600 Ω"));
            db.Add(1287, GetRange("3000 Ω"));
            db.Add(1026, GetRange("150 Ω"));
            db.Add(1028, GetRange("300 Ω"));
            db.Add(1030, GetRange("600 Ω"));
            db.Add(1031, GetRange("3000 Ω"));
            db.Add(36609, GetRange("Ni x00 Cl"));
            db.Add(36611, GetRange("Ni x00 St"));
            db.Add(40705, GetRange("Ni x00 Cl"));
            db.Add(40707, GetRange("Ni x00 St"));
            db.Add(36621, GetRange("Ni x00 Cl"));
            db.Add(36620, GetRange("Ni x00 St"));
            db.Add(40717, GetRange("Ni x00 Cl"));
            db.Add(40716, GetRange("Ni x00 St"));
            db.Add(36625, GetRange("Ni x00 Cl"));
            db.Add(36624, GetRange("Ni x00 St"));
            db.Add(40721, GetRange("Ni x00 Cl"));
            db.Add(40720, GetRange("Ni x00 St"));
            db.Add(36627, GetRange("Ni x00 Cl"));
            db.Add(36626, GetRange("Ni x00 St"));
            db.Add(40723, GetRange("Ni x00 Cl"));
            db.Add(40722, GetRange("Ni x00 St"));
            db.Add(44810, GetRange("Ni x00 Cl"));
            db.Add(44806, GetRange("Ni x00 St"));
            db.Add(36618, GetRange("Ni x00 Cl"));
            db.Add(36614, GetRange("Ni x00 St"));
            db.Add(40714, GetRange("Ni x00 Cl"));
            db.Add(40710, GetRange("Ni x00 St"));
            db.Add(3840, GetRange("Pt x00 Cl"));
            db.Add(3842, GetRange("Pt x00 St"));
            db.Add(20224, GetRange("Pt x00 Cl"));
            db.Add(20226, GetRange("Pt x00 St"));
            db.Add(12032, GetRange("Pt x00 Cl"));
            db.Add(12034, GetRange("Pt x00 St"));
            db.Add(7936, GetRange("Pt x00 Cl"));
            db.Add(7938, GetRange("Pt x00 St"));
            db.Add(16128, GetRange("Pt x00 Cl"));
            db.Add(16130, GetRange("Pt x00 St"));
            db.Add(3847, GetRange("Pt x00 Cl"));
            db.Add(3851, GetRange("Pt x00 St"));
            db.Add(20231, GetRange("Pt x00 Cl"));
            db.Add(20235, GetRange("Pt x00 St"));
            db.Add(12039, GetRange("Pt x00 Cl"));
            db.Add(12043, GetRange("Pt x00 St"));
            db.Add(7943, GetRange("Pt x00 Cl"));
            db.Add(7947, GetRange("Pt x00 St"));
            db.Add(16135, GetRange("Pt x00 Cl"));
            db.Add(16139, GetRange("Pt x00 St"));
            db.Add(3848, GetRange("Pt x00 Cl"));
            db.Add(3844, GetRange("Pt x00 St"));
            db.Add(20232, GetRange("Pt x00 Cl"));
            db.Add(20228, GetRange("Pt x00 St"));
            db.Add(12040, GetRange("Pt x00 Cl"));
            db.Add(12036, GetRange("Pt x00 St"));
            db.Add(7944, GetRange("Pt x00 Cl"));
            db.Add(7940, GetRange("Pt x00 St"));
            db.Add(16136, GetRange("Pt x00 Cl"));
            db.Add(16132, GetRange("Pt x00 St"));
            db.Add(3849, GetRange("Pt x00 Cl"));
            db.Add(3845, GetRange("Pt x00 St"));
            db.Add(20233, GetRange("Pt x00 Cl"));
            db.Add(20229, GetRange("Pt x00 St"));
            db.Add(12041, GetRange("Pt x00 Cl"));
            db.Add(12037, GetRange("Pt x00 St"));
            db.Add(7945, GetRange("Pt x00 Cl"));
            db.Add(7941, GetRange("Pt x00 St"));
            db.Add(16137, GetRange("Pt x00 Cl"));
            db.Add(16133, GetRange("Pt x00 St"));
            db.Add(2304, GetRange("Pt x00 Cl"));
            db.Add(2306, GetRange("Pt x00 St"));
            db.Add(18688, GetRange("Pt x00 Cl"));
            db.Add(18690, GetRange("Pt x00 St"));
            db.Add(10496, GetRange("Pt x00 Cl"));
            db.Add(10498, GetRange("Pt x00 St"));
            db.Add(6400, GetRange("Pt x00 Cl"));
            db.Add(6402, GetRange("Pt x00 St"));
            db.Add(14592, GetRange("Pt x00 Cl"));
            db.Add(14594, GetRange("Pt x00 St"));
            db.Add(2311, GetRange("Pt x00 Cl"));
            db.Add(2315, GetRange("Pt x00 St"));
            db.Add(18695, GetRange("Pt x00 Cl"));
            db.Add(18699, GetRange("Pt x00 St"));
            db.Add(10503, GetRange("Pt x00 Cl"));
            db.Add(10507, GetRange("Pt x00 St"));
            db.Add(6407, GetRange("Pt x00 Cl"));
            db.Add(6411, GetRange("Pt x00 St"));
            db.Add(14599, GetRange("Pt x00 Cl"));
            db.Add(14603, GetRange("Pt x00 St"));
            db.Add(2312, GetRange("Pt x00 Cl"));
            db.Add(2308, GetRange("Pt x00 St"));
            db.Add(18696, GetRange("Pt x00 Cl"));
            db.Add(18692, GetRange("Pt x00 St"));
            db.Add(10504, GetRange("Pt x00 Cl"));
            db.Add(10500, GetRange("Pt x00 St"));
            db.Add(6408, GetRange("Pt x00 Cl"));
            db.Add(6404, GetRange("Pt x00 St"));
            db.Add(14600, GetRange("Pt x00 Cl"));
            db.Add(14596, GetRange("Pt x00 St"));
            db.Add(2313, GetRange("Pt x00 Cl"));
            db.Add(2309, GetRange("Pt x00 St"));
            db.Add(18697, GetRange("Pt x00 Cl"));
            db.Add(18693, GetRange("Pt x00 St"));
            db.Add(10505, GetRange("Pt x00 Cl"));
            db.Add(10501, GetRange("Pt x00 St"));
            db.Add(6409, GetRange("Pt x00 Cl"));
            db.Add(6405, GetRange("Pt x00 St"));
            db.Add(14601, GetRange("Pt x00 Cl"));
            db.Add(14597, GetRange("Pt x00 St"));
            db.Add(35073, GetRange("Ni x00 Cl"));
            db.Add(35075, GetRange("Ni x00 St"));
            db.Add(39169, GetRange("Ni x00 Cl"));
            db.Add(39171, GetRange("Ni x00 St"));
            db.Add(35085, GetRange("Ni x00 Cl"));
            db.Add(35084, GetRange("Ni x00 St"));
            db.Add(39181, GetRange("Ni x00 Cl"));
            db.Add(39180, GetRange("Ni x00 St"));
            db.Add(35089, GetRange("Ni x00 Cl"));
            db.Add(35088, GetRange("Ni x00 St"));
            db.Add(39185, GetRange("Ni x00 Cl"));
            db.Add(39184, GetRange("Ni x00 St"));
            db.Add(35091, GetRange("Ni x00 Cl"));
            db.Add(35090, GetRange("Ni x00 St"));
            db.Add(39187, GetRange("Ni x00 Cl"));
            db.Add(39186, GetRange("Ni x00 St"));
            db.Add(43274, GetRange("Ni x00 Cl"));
            db.Add(43270, GetRange("Ni x00 St"));
            db.Add(35082, GetRange("Ni x00 Cl"));
            db.Add(35078, GetRange("Ni x00 St"));
            db.Add(39178, GetRange("Ni x00 Cl"));
            db.Add(39174, GetRange("Ni x00 St"));
            // These two codes are the only places any table refers to the "Cu x0" names, which
            // SetThermometers defines with their own spans.
            db.Add(51470, GetRange("Cu x0 Cl"));
            db.Add(51471, GetRange("Cu x0 St"));
            db.Add(2048, GetRange("Pt x00 Cl"));
            db.Add(2050, GetRange("Pt x00 St"));
            db.Add(18432, GetRange("Pt x00 Cl"));
            db.Add(18434, GetRange("Pt x00 St"));
            db.Add(10240, GetRange("Pt x00 Cl"));
            db.Add(10242, GetRange("Pt x00 St"));
            db.Add(6144, GetRange("Pt x00 Cl"));
            db.Add(6146, GetRange("Pt x00 St"));
            db.Add(14336, GetRange("Pt x00 Cl"));
            db.Add(14338, GetRange("Pt x00 St"));
            db.Add(2055, GetRange("Pt x00 Cl"));
            db.Add(2059, GetRange("Pt x00 St"));
            db.Add(18439, GetRange("Pt x00 Cl"));
            db.Add(18443, GetRange("Pt x00 St"));
            db.Add(10247, GetRange("Pt x00 Cl"));
            db.Add(10251, GetRange("Pt x00 St"));
            db.Add(6151, GetRange("Pt x00 Cl"));
            db.Add(6155, GetRange("Pt x00 St"));
            db.Add(14343, GetRange("Pt x00 Cl"));
            db.Add(14347, GetRange("Pt x00 St"));
            db.Add(2056, GetRange("Pt x00 Cl"));
            db.Add(2052, GetRange("Pt x00 St"));
            db.Add(18440, GetRange("Pt x00 Cl"));
            db.Add(18436, GetRange("Pt x00 St"));
            db.Add(10248, GetRange("Pt x00 Cl"));
            db.Add(10244, GetRange("Pt x00 St"));
            db.Add(6152, GetRange("Pt x00 Cl"));
            db.Add(6148, GetRange("Pt x00 St"));
            db.Add(14344, GetRange("Pt x00 Cl"));
            db.Add(14340, GetRange("Pt x00 St"));
            db.Add(2057, GetRange("Pt x00 Cl"));
            db.Add(2053, GetRange("Pt x00 St"));
            db.Add(18441, GetRange("Pt x00 Cl"));
            db.Add(18437, GetRange("Pt x00 St"));
            db.Add(10249, GetRange("Pt x00 Cl"));
            db.Add(10245, GetRange("Pt x00 St"));
            db.Add(6153, GetRange("Pt x00 Cl"));
            db.Add(6149, GetRange("Pt x00 St"));
            db.Add(14345, GetRange("Pt x00 Cl"));
            db.Add(14341, GetRange("Pt x00 St"));
            db.Add(34817, GetRange("Ni x00 Cl"));
            db.Add(34819, GetRange("Ni x00 St"));
            db.Add(38913, GetRange("Ni x00 Cl"));
            db.Add(38915, GetRange("Ni x00 St"));
            db.Add(34829, GetRange("Ni x00 Cl"));
            db.Add(34828, GetRange("Ni x00 St"));
            db.Add(38925, GetRange("Ni x00 Cl"));
            db.Add(38924, GetRange("Ni x00 St"));
            db.Add(34833, GetRange("Ni x00 Cl"));
            db.Add(34832, GetRange("Ni x00 St"));
            db.Add(38929, GetRange("Ni x00 Cl"));
            db.Add(38928, GetRange("Ni x00 St"));
            db.Add(34835, GetRange("Ni x00 Cl"));
            db.Add(34834, GetRange("Ni x00 St"));
            db.Add(38931, GetRange("Ni x00 Cl"));
            db.Add(38930, GetRange("Ni x00 St"));
            db.Add(43018, GetRange("Ni x00 Cl"));
            db.Add(43014, GetRange("Ni x00 St"));
            db.Add(34826, GetRange("Ni x00 Cl"));
            db.Add(34822, GetRange("Ni x00 St"));
            db.Add(38922, GetRange("Ni x00 Cl"));
            db.Add(38918, GetRange("Ni x00 St"));


            // This name differs from the "area 2Al RTD I-channel" key added earlier, so the two
            // tables do not collide.
            RangeDatabase.Add("Measurement type/area2 AI RTD I-Channel", db);

        }
        private void CreateOutputTypeAreaAOU() {

            // Codes 0, 6, 7 and 9 match the AI U table, but the non-zero codes resolve to the
            // separate " out" names created by ET200SRanges.SetOutputRanges, not to the input
            // definitions.
            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(6, GetRange("± 5 V out"));
            db.Add(7, GetRange("1..5 V out"));
            db.Add(9, GetRange("± 10 V out"));

            RangeDatabase.Add("Output type/ area AO U O-Channel", db);

        }
        private void CreateOutputTypeAreaAOI() {

            var db = new Dictionary<int, Range>();

            db.Add(0, GetRange("deactivated"));
            db.Add(3, GetRange("4..20 mA out"));
            db.Add(4, GetRange("± 20 mA out"));

            RangeDatabase.Add("Output type/ area AO I O-Channel", db);
        }
    }
}
