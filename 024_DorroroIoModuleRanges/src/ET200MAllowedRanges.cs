/*
 * Builds lookup tables that turn integer codes into Range values, and registers each table under a
 * fixed string name in a dictionary supplied by the caller. The constructor stores the two
 * dictionaries it is given and then fills the table dictionary right away, so the useful result of
 * creating an instance is what it adds to RangeDatabase. Each table-building method creates a
 * fresh dictionary from code to Range. It fills every entry by looking up a label in Ranges
 * through GetRange, then adds the finished table to RangeDatabase under its own name. A label
 * missing from Ranges does not stop construction: GetRange returns a default Range and shows a
 * message box instead.
 */
namespace Dorroro.IoModuleRanges
{
    using System.Collections.Generic;
    using System.Windows;
    
    /// <summary>
    /// Twelve tables are produced: eleven for measurement settings, named with the suffixes
    /// "Chgr_1" to "Chgr_3", "1" to "7" and no suffix, plus one output table. The class holds no
    /// state besides the two dictionaries it was given.
    /// </summary>
    public class ET200MAllowedRanges
    {
        /// <summary>
        /// Both arguments must be non-null, because Ranges is read and RangeDatabase is written
        /// during construction. rangeDatabase must not already contain any of the twelve table
        /// names, since Dictionary.Add throws ArgumentException on a duplicate key. Any tables
        /// added before the throw stay in the caller's dictionary.
        /// </summary>
        public ET200MAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            // Ranges has to be assigned before the tables are built, because every GetRange call
            // reads it. Moving this call above the assignments would make TryGetValue run on a
            // null Ranges and throw NullReferenceException.
            CreateMeasurementTypes();
        }

        /// <summary>
        /// Maps a table name such as "Meas:type/range3" to that table's code-to-Range dictionary.
        /// It is the same dictionary object the caller passed in, so the tables built here appear
        /// in the caller's dictionary. Assigning a new dictionary later does not carry over the
        /// tables already added.
        /// </summary>
        public Dictionary<string,Dictionary<int, Range>> RangeDatabase { get; set; }
        /// <summary>
        /// Maps a label such as "± 10 V" or "deactivated" to its Range. It is read only while the
        /// tables are built, so assigning a different dictionary afterwards does not change entries
        /// that were already fetched.
        /// </summary>
        public Dictionary<string, Range> Ranges { get; set; }

        /// <summary>
        /// Calling this a second time throws ArgumentException at the first RangeDatabase.Add,
        /// because "Meas:type/range Chgr_1" is already present. That table's labels are still
        /// looked up before the throw, so any message boxes for them appear first.
        /// </summary>
        public void CreateMeasurementTypes()
        {
            // The calls do not depend on each other, so their order only sets the order in which
            // tables are added and in which missing-label boxes appear. A failing Add in a later
            // call leaves the earlier tables in place.
            CreateMeasurementTypeRangeChgr1();
            CreateMeasurementTypeRangeChgr2();
            CreateMeasurementTypeRangeChgr3();
            CreateMeasurementTypeRange1();
            CreateMeasurementTypeRange2();
            CreateMeasurementTypeRange3();
            CreateMeasurementTypeRange4();
            CreateMeasurementTypeRange5();
            CreateMeasurementTypeRange6();
            CreateMeasurementTypeRange7();
            CreateMeasurementTypeRange();
            CreateOutputTypeRange();
        }

        /// <summary>
        /// Returns the Range stored under the label, or a newly constructed default Range when the
        /// label is absent. The fallback is not written back into Ranges, so each lookup of the
        /// same missing label shows another box. For example, a missing "deactivated", which all
        /// twelve tables request, produces twelve boxes.
        /// </summary>
        private Range GetRange(string key)
        {
            // TryGetValue avoids the KeyNotFoundException the indexer would throw, which lets
            // every table finish building. Under the default comparer, a label that differs in
            // case or spacing, such as "±10 V" for "± 10 V", counts as missing.
            if(!Ranges.TryGetValue(key, out Range range))
            {
                range = new Range();
                // MessageBox.Show is modal and blocks the calling thread until the user closes the
                // box, so construction pauses once for each missing lookup.
                MessageBox.Show("Key " + key + " is missing!");
            }

            // The returned value alone does not show whether it is a fallback or a real entry; the
            // message box is the only signal.
            return range;
        }

        /// <summary>
        /// Codes below 132 cover the voltage, current, resistance and Pt/Ni labels. Then come four
        /// blocks of thermocouple labels starting at 161, 177, 209 and 225. Each block lists Type
        /// N, E, J, L and K at the same offsets 0, 1, 4, 5 and 7, so for example 161, 177, 209 and
        /// 225 all map to "Type N".
        /// </summary>
        private void CreateMeasurementTypeRangeChgr1()
        {
            // Each table gets a new dictionary, so no two tables share an instance. Editing one
            // table's entries never affects another, even where two tables have the same content.
            var dic = new Dictionary<int,Range>();

            // Code 0 maps to "deactivated" in every table built here, so a lookup of 0 finds an
            // entry in any of the twelve tables.
            dic.Add(0, GetRange("deactivated"));
            dic.Add(17, GetRange("± 80 mV"));
            dic.Add(18, GetRange("± 250 mV"));
            dic.Add(19, GetRange("± 500 mV"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(21, GetRange("± 2.5 V"));
            dic.Add(22, GetRange("± 5 V"));
            dic.Add(23, GetRange("1..5 V"));
            dic.Add(25, GetRange("± 10 V"));
            dic.Add(32, GetRange("± 3.2 mA"));
            dic.Add(33, GetRange("± 10 mA"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(36, GetRange("± 20 mA"));
            // Several codes can map to the same label, here 35 and 51 both to "4..20 mA". A table
            // therefore cannot be turned around into a unique mapping from label back to code.
            dic.Add(51, GetRange("4..20 mA"));
            dic.Add(66, GetRange("150 Ω"));
            dic.Add(68, GetRange("300 Ω"));
            dic.Add(70, GetRange("600 Ω"));
            dic.Add(128, GetRange("Pt x00 Cl"));
            dic.Add(129, GetRange("Ni x00 Cl"));
            dic.Add(130, GetRange("Pt x00 St"));
            dic.Add(131, GetRange("Ni x00 St"));
            dic.Add(161, GetRange("Type N"));
            dic.Add(162, GetRange("Type E"));
            dic.Add(165, GetRange("Type J"));
            dic.Add(166, GetRange("Type L"));
            dic.Add(168, GetRange("Type K"));
            dic.Add(177, GetRange("Type N"));
            dic.Add(178, GetRange("Type E"));
            dic.Add(181, GetRange("Type J"));
            dic.Add(182, GetRange("Type L"));
            dic.Add(184, GetRange("Type K"));
            dic.Add(209, GetRange("Type N"));
            dic.Add(210, GetRange("Type E"));
            dic.Add(213, GetRange("Type J"));
            dic.Add(214, GetRange("Type L"));
            dic.Add(216, GetRange("Type K"));
            dic.Add(225, GetRange("Type N"));
            dic.Add(226, GetRange("Type E"));
            dic.Add(229, GetRange("Type J"));
            dic.Add(230, GetRange("Type L"));
            dic.Add(232, GetRange("Type K"));

            // Dictionary.Add is used rather than the indexer, so a table name already in
            // RangeDatabase raises ArgumentException instead of quietly replacing the earlier
            // table.
            RangeDatabase.Add("Meas:type/range Chgr_1", dic);
        }

        /// <summary>
        /// Codes 1 to 6 list the three resistance labels twice (1–3, then 4–6), and codes 7 to 9
        /// are absent, so looking them up finds no entry. From code 10 on, even codes get the "Cl"
        /// variant and odd codes the "St" variant of the same label.
        /// </summary>
        private void CreateMeasurementTypeRangeChgr2()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(1, GetRange("150 Ω"));
            dic.Add(2, GetRange("300 Ω"));
            dic.Add(3, GetRange("600 Ω"));
            dic.Add(4, GetRange("150 Ω"));
            dic.Add(5, GetRange("300 Ω"));
            dic.Add(6, GetRange("600 Ω"));
            // The Pt labels run from 10 through 89, which makes 40 even/odd pairs.
            dic.Add(10, GetRange("Pt x00 Cl"));
            dic.Add(11, GetRange("Pt x00 St"));
            dic.Add(12, GetRange("Pt x00 Cl"));
            dic.Add(13, GetRange("Pt x00 St"));
            dic.Add(14, GetRange("Pt x00 Cl"));
            dic.Add(15, GetRange("Pt x00 St"));
            dic.Add(16, GetRange("Pt x00 Cl"));
            dic.Add(17, GetRange("Pt x00 St"));
            dic.Add(18, GetRange("Pt x00 Cl"));
            dic.Add(19, GetRange("Pt x00 St"));
            dic.Add(20, GetRange("Pt x00 Cl"));
            dic.Add(21, GetRange("Pt x00 St"));
            dic.Add(22, GetRange("Pt x00 Cl"));
            dic.Add(23, GetRange("Pt x00 St"));
            dic.Add(24, GetRange("Pt x00 Cl"));
            dic.Add(25, GetRange("Pt x00 St"));
            dic.Add(26, GetRange("Pt x00 Cl"));
            dic.Add(27, GetRange("Pt x00 St"));
            dic.Add(28, GetRange("Pt x00 Cl"));
            dic.Add(29, GetRange("Pt x00 St"));
            dic.Add(30, GetRange("Pt x00 Cl"));
            dic.Add(31, GetRange("Pt x00 St"));
            dic.Add(32, GetRange("Pt x00 Cl"));
            dic.Add(33, GetRange("Pt x00 St"));
            dic.Add(34, GetRange("Pt x00 Cl"));
            dic.Add(35, GetRange("Pt x00 St"));
            dic.Add(36, GetRange("Pt x00 Cl"));
            dic.Add(37, GetRange("Pt x00 St"));
            dic.Add(38, GetRange("Pt x00 Cl"));
            dic.Add(39, GetRange("Pt x00 St"));
            dic.Add(40, GetRange("Pt x00 Cl"));
            dic.Add(41, GetRange("Pt x00 St"));
            dic.Add(42, GetRange("Pt x00 Cl"));
            dic.Add(43, GetRange("Pt x00 St"));
            dic.Add(44, GetRange("Pt x00 Cl"));
            dic.Add(45, GetRange("Pt x00 St"));
            dic.Add(46, GetRange("Pt x00 Cl"));
            dic.Add(47, GetRange("Pt x00 St"));
            dic.Add(48, GetRange("Pt x00 Cl"));
            dic.Add(49, GetRange("Pt x00 St"));
            dic.Add(50, GetRange("Pt x00 Cl"));
            dic.Add(51, GetRange("Pt x00 St"));
            dic.Add(52, GetRange("Pt x00 Cl"));
            dic.Add(53, GetRange("Pt x00 St"));
            dic.Add(54, GetRange("Pt x00 Cl"));
            dic.Add(55, GetRange("Pt x00 St"));
            dic.Add(56, GetRange("Pt x00 Cl"));
            dic.Add(57, GetRange("Pt x00 St"));
            dic.Add(58, GetRange("Pt x00 Cl"));
            dic.Add(59, GetRange("Pt x00 St"));
            dic.Add(60, GetRange("Pt x00 Cl"));
            dic.Add(61, GetRange("Pt x00 St"));
            dic.Add(62, GetRange("Pt x00 Cl"));
            dic.Add(63, GetRange("Pt x00 St"));
            dic.Add(64, GetRange("Pt x00 Cl"));
            dic.Add(65, GetRange("Pt x00 St"));
            dic.Add(66, GetRange("Pt x00 Cl"));
            dic.Add(67, GetRange("Pt x00 St"));
            dic.Add(68, GetRange("Pt x00 Cl"));
            dic.Add(69, GetRange("Pt x00 St"));
            dic.Add(70, GetRange("Pt x00 Cl"));
            dic.Add(71, GetRange("Pt x00 St"));
            dic.Add(72, GetRange("Pt x00 Cl"));
            dic.Add(73, GetRange("Pt x00 St"));
            dic.Add(74, GetRange("Pt x00 Cl"));
            dic.Add(75, GetRange("Pt x00 St"));
            dic.Add(76, GetRange("Pt x00 Cl"));
            dic.Add(77, GetRange("Pt x00 St"));
            dic.Add(78, GetRange("Pt x00 Cl"));
            dic.Add(79, GetRange("Pt x00 St"));
            dic.Add(80, GetRange("Pt x00 Cl"));
            dic.Add(81, GetRange("Pt x00 St"));
            dic.Add(82, GetRange("Pt x00 Cl"));
            dic.Add(83, GetRange("Pt x00 St"));
            dic.Add(84, GetRange("Pt x00 Cl"));
            dic.Add(85, GetRange("Pt x00 St"));
            dic.Add(86, GetRange("Pt x00 Cl"));
            dic.Add(87, GetRange("Pt x00 St"));
            dic.Add(88, GetRange("Pt x00 Cl"));
            dic.Add(89, GetRange("Pt x00 St"));
            // The Ni labels run from 90 through 129 (20 pairs), and the Cu labels follow at 130 to
            // 133 with the same even "Cl", odd "St" pattern.
            dic.Add(90, GetRange("Ni x00 Cl"));
            dic.Add(91, GetRange("Ni x00 St"));
            dic.Add(92, GetRange("Ni x00 Cl"));
            dic.Add(93, GetRange("Ni x00 St"));
            dic.Add(94, GetRange("Ni x00 Cl"));
            dic.Add(95, GetRange("Ni x00 St"));
            dic.Add(96, GetRange("Ni x00 Cl"));
            dic.Add(97, GetRange("Ni x00 St"));
            dic.Add(98, GetRange("Ni x00 Cl"));
            dic.Add(99, GetRange("Ni x00 St"));
            dic.Add(100, GetRange("Ni x00 Cl"));
            dic.Add(101, GetRange("Ni x00 St"));
            dic.Add(102, GetRange("Ni x00 Cl"));
            dic.Add(103, GetRange("Ni x00 St"));
            dic.Add(104, GetRange("Ni x00 Cl"));
            dic.Add(105, GetRange("Ni x00 St"));
            dic.Add(106, GetRange("Ni x00 Cl"));
            dic.Add(107, GetRange("Ni x00 St"));
            dic.Add(108, GetRange("Ni x00 Cl"));
            dic.Add(109, GetRange("Ni x00 St"));
            dic.Add(110, GetRange("Ni x00 Cl"));
            dic.Add(111, GetRange("Ni x00 St"));
            dic.Add(112, GetRange("Ni x00 Cl"));
            dic.Add(113, GetRange("Ni x00 St"));
            dic.Add(114, GetRange("Ni x00 Cl"));
            dic.Add(115, GetRange("Ni x00 St"));
            dic.Add(116, GetRange("Ni x00 Cl"));
            dic.Add(117, GetRange("Ni x00 St"));
            dic.Add(118, GetRange("Ni x00 Cl"));
            dic.Add(119, GetRange("Ni x00 St"));
            dic.Add(120, GetRange("Ni x00 Cl"));
            dic.Add(121, GetRange("Ni x00 St"));
            dic.Add(122, GetRange("Ni x00 Cl"));
            dic.Add(123, GetRange("Ni x00 St"));
            dic.Add(124, GetRange("Ni x00 Cl"));
            dic.Add(125, GetRange("Ni x00 St"));
            dic.Add(126, GetRange("Ni x00 Cl"));
            dic.Add(127, GetRange("Ni x00 St"));
            dic.Add(128, GetRange("Ni x00 Cl"));
            dic.Add(129, GetRange("Ni x00 St"));
            dic.Add(130, GetRange("Cu x0 Cl"));
            dic.Add(131, GetRange("Cu x0 St"));
            dic.Add(132, GetRange("Cu x0 Cl"));
            dic.Add(133, GetRange("Cu x0 St"));

            // The Chgr_3 table built next has exactly these codes and labels, but it is a separate
            // dictionary.
            RangeDatabase.Add("Meas:type/range Chgr_2", dic);
        }

        /// <summary>
        /// This table matches the Chgr_2 table entry for entry: codes 0 to 6 and 10 to 133 with the
        /// same alternating Cl/St pattern. A change meant for both tables must be made in both
        /// methods.
        /// </summary>
        private void CreateMeasurementTypeRangeChgr3()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(1, GetRange("150 Ω"));
            dic.Add(2, GetRange("300 Ω"));
            dic.Add(3, GetRange("600 Ω"));
            dic.Add(4, GetRange("150 Ω"));
            dic.Add(5, GetRange("300 Ω"));
            dic.Add(6, GetRange("600 Ω"));
            dic.Add(10, GetRange("Pt x00 Cl"));
            dic.Add(11, GetRange("Pt x00 St"));
            dic.Add(12, GetRange("Pt x00 Cl"));
            dic.Add(13, GetRange("Pt x00 St"));
            dic.Add(14, GetRange("Pt x00 Cl"));
            dic.Add(15, GetRange("Pt x00 St"));
            dic.Add(16, GetRange("Pt x00 Cl"));
            dic.Add(17, GetRange("Pt x00 St"));
            dic.Add(18, GetRange("Pt x00 Cl"));
            dic.Add(19, GetRange("Pt x00 St"));
            dic.Add(20, GetRange("Pt x00 Cl"));
            dic.Add(21, GetRange("Pt x00 St"));
            dic.Add(22, GetRange("Pt x00 Cl"));
            dic.Add(23, GetRange("Pt x00 St"));
            dic.Add(24, GetRange("Pt x00 Cl"));
            dic.Add(25, GetRange("Pt x00 St"));
            dic.Add(26, GetRange("Pt x00 Cl"));
            dic.Add(27, GetRange("Pt x00 St"));
            dic.Add(28, GetRange("Pt x00 Cl"));
            dic.Add(29, GetRange("Pt x00 St"));
            dic.Add(30, GetRange("Pt x00 Cl"));
            dic.Add(31, GetRange("Pt x00 St"));
            dic.Add(32, GetRange("Pt x00 Cl"));
            dic.Add(33, GetRange("Pt x00 St"));
            dic.Add(34, GetRange("Pt x00 Cl"));
            dic.Add(35, GetRange("Pt x00 St"));
            dic.Add(36, GetRange("Pt x00 Cl"));
            dic.Add(37, GetRange("Pt x00 St"));
            dic.Add(38, GetRange("Pt x00 Cl"));
            dic.Add(39, GetRange("Pt x00 St"));
            dic.Add(40, GetRange("Pt x00 Cl"));
            dic.Add(41, GetRange("Pt x00 St"));
            dic.Add(42, GetRange("Pt x00 Cl"));
            dic.Add(43, GetRange("Pt x00 St"));
            dic.Add(44, GetRange("Pt x00 Cl"));
            dic.Add(45, GetRange("Pt x00 St"));
            dic.Add(46, GetRange("Pt x00 Cl"));
            dic.Add(47, GetRange("Pt x00 St"));
            dic.Add(48, GetRange("Pt x00 Cl"));
            dic.Add(49, GetRange("Pt x00 St"));
            dic.Add(50, GetRange("Pt x00 Cl"));
            dic.Add(51, GetRange("Pt x00 St"));
            dic.Add(52, GetRange("Pt x00 Cl"));
            dic.Add(53, GetRange("Pt x00 St"));
            dic.Add(54, GetRange("Pt x00 Cl"));
            dic.Add(55, GetRange("Pt x00 St"));
            dic.Add(56, GetRange("Pt x00 Cl"));
            dic.Add(57, GetRange("Pt x00 St"));
            dic.Add(58, GetRange("Pt x00 Cl"));
            dic.Add(59, GetRange("Pt x00 St"));
            dic.Add(60, GetRange("Pt x00 Cl"));
            dic.Add(61, GetRange("Pt x00 St"));
            dic.Add(62, GetRange("Pt x00 Cl"));
            dic.Add(63, GetRange("Pt x00 St"));
            dic.Add(64, GetRange("Pt x00 Cl"));
            dic.Add(65, GetRange("Pt x00 St"));
            dic.Add(66, GetRange("Pt x00 Cl"));
            dic.Add(67, GetRange("Pt x00 St"));
            dic.Add(68, GetRange("Pt x00 Cl"));
            dic.Add(69, GetRange("Pt x00 St"));
            dic.Add(70, GetRange("Pt x00 Cl"));
            dic.Add(71, GetRange("Pt x00 St"));
            dic.Add(72, GetRange("Pt x00 Cl"));
            dic.Add(73, GetRange("Pt x00 St"));
            dic.Add(74, GetRange("Pt x00 Cl"));
            dic.Add(75, GetRange("Pt x00 St"));
            dic.Add(76, GetRange("Pt x00 Cl"));
            dic.Add(77, GetRange("Pt x00 St"));
            dic.Add(78, GetRange("Pt x00 Cl"));
            dic.Add(79, GetRange("Pt x00 St"));
            dic.Add(80, GetRange("Pt x00 Cl"));
            dic.Add(81, GetRange("Pt x00 St"));
            dic.Add(82, GetRange("Pt x00 Cl"));
            dic.Add(83, GetRange("Pt x00 St"));
            dic.Add(84, GetRange("Pt x00 Cl"));
            dic.Add(85, GetRange("Pt x00 St"));
            dic.Add(86, GetRange("Pt x00 Cl"));
            dic.Add(87, GetRange("Pt x00 St"));
            dic.Add(88, GetRange("Pt x00 Cl"));
            dic.Add(89, GetRange("Pt x00 St"));
            dic.Add(90, GetRange("Ni x00 Cl"));
            dic.Add(91, GetRange("Ni x00 St"));
            dic.Add(92, GetRange("Ni x00 Cl"));
            dic.Add(93, GetRange("Ni x00 St"));
            dic.Add(94, GetRange("Ni x00 Cl"));
            dic.Add(95, GetRange("Ni x00 St"));
            dic.Add(96, GetRange("Ni x00 Cl"));
            dic.Add(97, GetRange("Ni x00 St"));
            dic.Add(98, GetRange("Ni x00 Cl"));
            dic.Add(99, GetRange("Ni x00 St"));
            dic.Add(100, GetRange("Ni x00 Cl"));
            dic.Add(101, GetRange("Ni x00 St"));
            dic.Add(102, GetRange("Ni x00 Cl"));
            dic.Add(103, GetRange("Ni x00 St"));
            dic.Add(104, GetRange("Ni x00 Cl"));
            dic.Add(105, GetRange("Ni x00 St"));
            dic.Add(106, GetRange("Ni x00 Cl"));
            dic.Add(107, GetRange("Ni x00 St"));
            dic.Add(108, GetRange("Ni x00 Cl"));
            dic.Add(109, GetRange("Ni x00 St"));
            dic.Add(110, GetRange("Ni x00 Cl"));
            dic.Add(111, GetRange("Ni x00 St"));
            dic.Add(112, GetRange("Ni x00 Cl"));
            dic.Add(113, GetRange("Ni x00 St"));
            dic.Add(114, GetRange("Ni x00 Cl"));
            dic.Add(115, GetRange("Ni x00 St"));
            dic.Add(116, GetRange("Ni x00 Cl"));
            dic.Add(117, GetRange("Ni x00 St"));
            dic.Add(118, GetRange("Ni x00 Cl"));
            dic.Add(119, GetRange("Ni x00 St"));
            dic.Add(120, GetRange("Ni x00 Cl"));
            dic.Add(121, GetRange("Ni x00 St"));
            dic.Add(122, GetRange("Ni x00 Cl"));
            dic.Add(123, GetRange("Ni x00 St"));
            dic.Add(124, GetRange("Ni x00 Cl"));
            dic.Add(125, GetRange("Ni x00 St"));
            dic.Add(126, GetRange("Ni x00 Cl"));
            dic.Add(127, GetRange("Ni x00 St"));
            dic.Add(128, GetRange("Ni x00 Cl"));
            dic.Add(129, GetRange("Ni x00 St"));
            dic.Add(130, GetRange("Cu x0 Cl"));
            dic.Add(131, GetRange("Cu x0 St"));
            dic.Add(132, GetRange("Cu x0 Cl"));
            dic.Add(133, GetRange("Cu x0 St"));

            RangeDatabase.Add("Meas:type/range Chgr_3", dic);
        }

        /// <summary>
        /// Entries are not added in numeric order here (23 comes after 25). Dictionary gives no
        /// ordering promise for enumeration, so code that needs the codes sorted must sort them
        /// itself.
        /// </summary>
        private void CreateMeasurementTypeRange1()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(21, GetRange("± 2.5 V"));
            dic.Add(24, GetRange("0..10 V"));
            dic.Add(25, GetRange("± 10 V"));
            // Adding a code already present in the same table, such as a second 23, would throw
            // ArgumentException during construction. The uniqueness rule applies per table only.
            dic.Add(23, GetRange("0..2 V"));
            dic.Add(33, GetRange("± 10 mA"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));

            RangeDatabase.Add("Meas:type/range1", dic);
        }

        /// <summary>
        /// Besides 0, this table has only the current codes 34, 35, 51 and 124, and the last three
        /// all map to "4..20 mA".
        /// </summary>
        private void CreateMeasurementTypeRange2()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(51, GetRange("4..20 mA"));
            dic.Add(124, GetRange("4..20 mA"));

            RangeDatabase.Add("Meas:type/range2", dic);
        }

        /// <summary>
        /// This table holds voltage and resistance codes, then Pt/Ni labels between 128 and 139.
        /// After those come four blocks of eleven thermocouple codes starting at 160, 176, 208 and
        /// 224. Each block repeats the same label at the same offset, with "Type R, S" at both
        /// offsets 3 and 4.
        /// </summary>
        private void CreateMeasurementTypeRange3()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(26, GetRange("± 25 mV"));
            dic.Add(27, GetRange("± 50 mV"));
            dic.Add(17, GetRange("± 80 mV"));
            dic.Add(18, GetRange("± 250 mV"));
            dic.Add(19, GetRange("± 500 mV"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(66, GetRange("150 Ω"));
            dic.Add(68, GetRange("300 Ω"));
            dic.Add(70, GetRange("600 Ω"));
            dic.Add(128, GetRange("Pt x00 Cl"));
            dic.Add(130, GetRange("Pt x00 St"));
            dic.Add(129, GetRange("Ni x00 Cl"));
            // Codes 139 and 135 are inserted between 129 and 131, out of numeric order; this has
            // no effect on lookups.
            dic.Add(139, GetRange("Pt x00 St"));
            dic.Add(135, GetRange("Pt x00 Cl"));
            dic.Add(131, GetRange("Ni x00 St"));
            dic.Add(160, GetRange("Type B"));
            dic.Add(161, GetRange("Type N"));
            dic.Add(162, GetRange("Type E"));
            dic.Add(163, GetRange("Type R, S"));
            dic.Add(164, GetRange("Type R, S"));
            dic.Add(165, GetRange("Type J"));
            dic.Add(166, GetRange("Type L"));
            dic.Add(167, GetRange("Type T"));
            dic.Add(168, GetRange("Type K"));
            dic.Add(169, GetRange("Type U"));
            dic.Add(170, GetRange("Type C"));
            dic.Add(176, GetRange("Type B"));
            dic.Add(177, GetRange("Type N"));
            dic.Add(178, GetRange("Type E"));
            dic.Add(179, GetRange("Type R, S"));
            dic.Add(180, GetRange("Type R, S"));
            dic.Add(181, GetRange("Type J"));
            dic.Add(182, GetRange("Type L"));
            dic.Add(183, GetRange("Type T"));
            dic.Add(184, GetRange("Type K"));
            dic.Add(185, GetRange("Type U"));
            dic.Add(186, GetRange("Type C"));
            dic.Add(208, GetRange("Type B"));
            dic.Add(209, GetRange("Type N"));
            dic.Add(210, GetRange("Type E"));
            dic.Add(211, GetRange("Type R, S"));
            dic.Add(212, GetRange("Type R, S"));
            dic.Add(213, GetRange("Type J"));
            dic.Add(214, GetRange("Type L"));
            dic.Add(215, GetRange("Type T"));
            dic.Add(216, GetRange("Type K"));
            dic.Add(217, GetRange("Type U"));
            dic.Add(218, GetRange("Type C"));
            dic.Add(224, GetRange("Type B"));
            dic.Add(225, GetRange("Type N"));
            dic.Add(226, GetRange("Type E"));
            dic.Add(227, GetRange("Type R, S"));
            dic.Add(228, GetRange("Type R, S"));
            dic.Add(229, GetRange("Type J"));
            dic.Add(230, GetRange("Type L"));
            dic.Add(231, GetRange("Type T"));
            dic.Add(232, GetRange("Type K"));
            dic.Add(233, GetRange("Type U"));
            dic.Add(234, GetRange("Type C"));

            // Registered as "Meas:type/range3". The other numbered names run from "range1" to
            // "range7", and the unsuffixed "Meas:type/range" is a different table.
            RangeDatabase.Add("Meas:type/range3", dic);
        }

        /// <summary>
        /// Holds eighteen non-zero codes, the same ones in the same order as the range6 table.
        /// These include the "6000 Ω" label and Pt/Ni codes between 144 and 154.
        /// </summary>
        private void CreateMeasurementTypeRange4()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(27, GetRange("± 50 mV"));
            dic.Add(19, GetRange("± 500 mV"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(22, GetRange("± 5 V"));
            dic.Add(23, GetRange("1..5 V"));
            dic.Add(24, GetRange("0..10 V"));
            dic.Add(25, GetRange("± 10 V"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(36, GetRange("± 20 mA"));
            dic.Add(86, GetRange("600 Ω"));
            dic.Add(88, GetRange("6000 Ω"));
            dic.Add(144, GetRange("Pt x00 Cl"));
            dic.Add(146, GetRange("Pt x00 St"));
            dic.Add(145, GetRange("Ni x00 Cl"));
            dic.Add(147, GetRange("Ni x00 St"));
            dic.Add(154, GetRange("Ni x00 Cl"));
            dic.Add(150, GetRange("Ni x00 St"));

            RangeDatabase.Add("Meas:type/range4", dic);
        }

        /// <summary>
        /// Only four entries exist here: 0, 24, 73 and 128. Any other code finds nothing in this
        /// table.
        /// </summary>
        private void CreateMeasurementTypeRange5()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(24, GetRange("0..10 V"));
            dic.Add(73, GetRange("10000 Ω"));
            dic.Add(128, GetRange("Pt x00 Cl"));

            RangeDatabase.Add("Meas:type/range5", dic);
        }

        /// <summary>
        /// This is an entry-for-entry copy of the range4 table kept as its own dictionary, so the
        /// two tables drift apart if only one method is edited.
        /// </summary>
        private void CreateMeasurementTypeRange6()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(27, GetRange("± 50 mV"));
            dic.Add(19, GetRange("± 500 mV"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(22, GetRange("± 5 V"));
            dic.Add(23, GetRange("1..5 V"));
            dic.Add(24, GetRange("0..10 V"));
            dic.Add(25, GetRange("± 10 V"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(36, GetRange("± 20 mA"));
            dic.Add(86, GetRange("600 Ω"));
            dic.Add(88, GetRange("6000 Ω"));
            dic.Add(144, GetRange("Pt x00 Cl"));
            dic.Add(146, GetRange("Pt x00 St"));
            dic.Add(145, GetRange("Ni x00 Cl"));
            dic.Add(147, GetRange("Ni x00 St"));
            dic.Add(154, GetRange("Ni x00 Cl"));
            dic.Add(150, GetRange("Ni x00 St"));

            RangeDatabase.Add("Meas:type/range6", dic);
        }

        /// <summary>
        /// Apart from 0, every code here (34, 35, 51, 39, 55) maps to a current label, and four of
        /// them map to "4..20 mA". Codes 39 and 55 are inserted after 51, out of numeric order.
        /// </summary>
        private void CreateMeasurementTypeRange7()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(51, GetRange("4..20 mA"));
            dic.Add(39, GetRange("4..20 mA"));
            dic.Add(55, GetRange("4..20 mA"));

            RangeDatabase.Add("Meas:type/range7", dic);
        }

        /// <summary>
        /// The thermocouple blocks here start at 160, 177, 208 and 224, and they differ in size.
        /// The first block, 160 to 168, has no Type U or C codes. Code 176 is absent, so the second
        /// block runs from 177 to 186.
        /// </summary>
        private void CreateMeasurementTypeRange()
        {
            var dic = new Dictionary<int, Range>();

            dic.Add(0, GetRange("deactivated"));
            dic.Add(17, GetRange("± 80 mV"));
            dic.Add(18, GetRange("± 250 mV"));
            dic.Add(19, GetRange("± 500 mV"));
            dic.Add(20, GetRange("± 1 V"));
            dic.Add(26, GetRange("± 25 mV"));
            dic.Add(27, GetRange("± 50 mV"));
            // The voltage codes 26 and 27 come before this block even though they are numerically
            // smaller than 17 to 20, which are added earlier; order does not matter to lookups.
            dic.Add(160, GetRange("Type B"));
            dic.Add(161, GetRange("Type N"));
            dic.Add(162, GetRange("Type E"));
            dic.Add(163, GetRange("Type R, S"));
            dic.Add(164, GetRange("Type R, S"));
            dic.Add(165, GetRange("Type J"));
            dic.Add(166, GetRange("Type L"));
            dic.Add(167, GetRange("Type T"));
            dic.Add(168, GetRange("Type K"));
            dic.Add(177, GetRange("Type N"));
            dic.Add(178, GetRange("Type E"));
            dic.Add(179, GetRange("Type R, S"));
            dic.Add(180, GetRange("Type R, S"));
            dic.Add(181, GetRange("Type J"));
            dic.Add(182, GetRange("Type L"));
            dic.Add(183, GetRange("Type T"));
            dic.Add(184, GetRange("Type K"));
            dic.Add(185, GetRange("Type U"));
            dic.Add(186, GetRange("Type C"));
            dic.Add(208, GetRange("Type B"));
            dic.Add(209, GetRange("Type N"));
            dic.Add(210, GetRange("Type E"));
            dic.Add(211, GetRange("Type R, S"));
            dic.Add(212, GetRange("Type R, S"));
            dic.Add(213, GetRange("Type J"));
            dic.Add(214, GetRange("Type L"));
            dic.Add(215, GetRange("Type T"));
            dic.Add(216, GetRange("Type K"));
            dic.Add(217, GetRange("Type U"));
            dic.Add(218, GetRange("Type C"));
            dic.Add(224, GetRange("Type B"));
            dic.Add(225, GetRange("Type N"));
            dic.Add(226, GetRange("Type E"));
            dic.Add(227, GetRange("Type R, S"));
            dic.Add(228, GetRange("Type R, S"));
            dic.Add(229, GetRange("Type J"));
            dic.Add(230, GetRange("Type L"));
            dic.Add(231, GetRange("Type T"));
            dic.Add(232, GetRange("Type K"));
            dic.Add(233, GetRange("Type U"));
            dic.Add(234, GetRange("Type C"));

            // Registered as "Meas:type/range" with no suffix. A caller must spell this name
            // exactly, because it differs from the numbered names only by the missing digit.
            RangeDatabase.Add("Meas:type/range", dic);
        }

        /// <summary>
        /// This is the only table registered under an "Out:" name rather than a "Meas:" name. It
        /// holds seven non-zero codes for voltage and current labels.
        /// </summary>
        private void CreateOutputTypeRange()
        {
            var dic = new Dictionary<int, Range>();

            // As in every measurement table, code 0 maps to "deactivated", so code 0 resolves the
            // same way in all twelve tables.
            dic.Add(0, GetRange("deactivated"));
            dic.Add(23, GetRange("1..5 V"));
            dic.Add(24, GetRange("0..10 V"));
            dic.Add(25, GetRange("± 10 V"));
            dic.Add(34, GetRange("0..20 mA"));
            dic.Add(35, GetRange("4..20 mA"));
            dic.Add(36, GetRange("± 10 mA"));
            // Code 124 shares the "4..20 mA" label with code 35, just as it does with codes 35 and
            // 51 in the range2 table.
            dic.Add(124, GetRange("4..20 mA"));

            // This is the last table added. Once it is registered, RangeDatabase holds all twelve
            // names and the constructor returns.
            RangeDatabase.Add("Out:type/range", dic);
        }
    }
}
