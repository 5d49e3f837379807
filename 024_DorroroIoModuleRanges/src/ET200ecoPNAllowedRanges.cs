/*
 * Builds lookup tables that map integer codes to Range objects and stores them in a
 * caller-supplied RangeDatabase under three fixed table names. The constructor takes that database
 * and a catalogue that maps names to Range objects. It then runs three builder methods. Each
 * builder fills a fresh Dictionary<int, Range> by resolving range names through GetRange and adds
 * it to the database. Many distinct codes can resolve to the same catalogue name. A name missing
 * from the catalogue does not stop construction: a default Range is used and a message box reports
 * the key.
 */
using System;
using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// Holds no state beyond the two dictionaries it is given; all work happens during
    /// construction, and the results end up in RangeDatabase, which the caller already holds.
    /// </summary>
    public class ET200ecoPNAllowedRanges
    {

        /// <summary>
        /// Both arguments are stored before any table is built, so the caller sees the three new
        /// entries in its own rangeDatabase once this returns. A null rangeDatabase or ranges fails
        /// with NullReferenceException during building. If rangeDatabase already contains any of
        /// the three table names, Dictionary.Add throws ArgumentException and construction stops
        /// part-way, leaving the earlier tables added.
        /// </summary>
        public ET200ecoPNAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        { 
            this.RangeDatabase = rangeDatabase;
            this.Ranges = ranges;

            // Must come after both assignments above, because the builders read Ranges and write
            // into RangeDatabase.
            this.CreateMeasurementTypes();
        }

        /// <summary>
        /// The outer key is a table name such as the three used below; the inner key is the integer
        /// code looked up within that table.
        /// </summary>
        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        /// <summary>
        /// Catalogue that GetRange resolves against. Names must match exactly as written in the
        /// builders, including symbols such as ± and Ω, under whatever comparer the supplied
        /// dictionary uses.
        /// </summary>
        public Dictionary<string, Range> Ranges { get; set; }

        /// <summary>
        /// Public, but it adds fixed table names with Add, so a second call on the same
        /// RangeDatabase throws ArgumentException on the first name, which the constructor has
        /// already added.
        /// </summary>
        public void CreateMeasurementTypes()
        {
            // The three builders are independent: each creates its own inner dictionary, so the
            // same code (for example 0x0303) can appear in more than one table without conflict.
            this.CreateMeasurementTypeArea();
            this.CreateMeasurementTypeArea2();
            this.CreateOutputTypeArea();
        }

        #region measurement types
        /// <summary>
        /// Returns the catalogue entry for key, or a newly constructed default Range when the key
        /// is missing, so every builder keeps going and each listed code still gets an entry.
        /// </summary>
        private Range GetRange(string key)
        {
            if (!this.Ranges.TryGetValue(key, out var range))
            {
                // A separate default instance is created for each failed lookup rather than one
                // shared placeholder.
                range = new Range();
                // MessageBox.Show blocks until the user dismisses it, and it runs once per failed
                // lookup, so a missing name used by several codes triggers one prompt per code.
                System.Windows.MessageBox.Show($"Key {key} is missing!");
            }
            return range;
        }

        /// <summary>
        /// Builds the largest table. Entries are added with Dictionary.Add, so a repeated code in
        /// this method would throw ArgumentException before the database Add at the end runs, and
        /// the table would not be registered.
        /// </summary>
        private void CreateMeasurementTypeArea()
        {
            var ranges = new Dictionary<int, Range>();
            // Code 0 maps to the deactivated entry; the other two builders start the same way.
            ranges.Add(0x0000, this.GetRange("deactivated"));

            ranges.Add(0x0101, this.GetRange("± 80 mV"));


            // Three blocks repeat the names from 150 Ω to 3000 Ω with codes that differ only in
            // the high byte: 0x0402, 0x0502 and 0x0602 all resolve to the 150 Ω entry.
            ranges.Add(0x0402, this.GetRange("150 Ω"));
            ranges.Add(0x0404, this.GetRange("300 Ω"));
            ranges.Add(0x0406, this.GetRange("600 Ω"));
            ranges.Add(0x0407, this.GetRange("3000 Ω"));

            ranges.Add(0x0502, this.GetRange("150 Ω"));
            ranges.Add(0x0504, this.GetRange("300 Ω"));
            ranges.Add(0x0506, this.GetRange("600 Ω"));
            ranges.Add(0x0507, this.GetRange("3000 Ω"));

            ranges.Add(0x0602, this.GetRange("150 Ω"));
            ranges.Add(0x0604, this.GetRange("300 Ω"));
            ranges.Add(0x0606, this.GetRange("600 Ω"));
            ranges.Add(0x0607, this.GetRange("3000 Ω"));


            // From here on, codes come in pairs where one resolves to the Cl name and the other to
            // the St name. The low byte of each pair differs per group (00/02, 07/0B, 08/04,
            // 09/05), while the high byte varies across the repeated blocks within a group.
            ranges.Add(0x4800, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4802, this.GetRange("Pt x00 St"));

            ranges.Add(0x2800, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2802, this.GetRange("Pt x00 St"));

            ranges.Add(0x1800, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1802, this.GetRange("Pt x00 St"));

            ranges.Add(0x3800, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3802, this.GetRange("Pt x00 St"));


            ranges.Add(0x4807, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x480B, this.GetRange("Pt x00 St"));

            ranges.Add(0x2807, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x280B, this.GetRange("Pt x00 St"));

            ranges.Add(0x1807, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x180B, this.GetRange("Pt x00 St"));

            ranges.Add(0x3807, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x380B, this.GetRange("Pt x00 St"));


            ranges.Add(0x4808, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4804, this.GetRange("Pt x00 St"));

            ranges.Add(0x2808, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2804, this.GetRange("Pt x00 St"));

            ranges.Add(0x1808, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1804, this.GetRange("Pt x00 St"));

            ranges.Add(0x3808, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3804, this.GetRange("Pt x00 St"));


            ranges.Add(0x4809, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4805, this.GetRange("Pt x00 St"));

            ranges.Add(0x2809, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2805, this.GetRange("Pt x00 St"));

            ranges.Add(0x1809, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1805, this.GetRange("Pt x00 St"));

            ranges.Add(0x3809, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3805, this.GetRange("Pt x00 St"));


            // The Ni groups follow the same pairing but have three high-byte variants per group
            // instead of four, and their own low-byte pairs (01/03, 0D/0C, 11/10, 13/12, 0A/06).
            ranges.Add(0x8801, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8803, this.GetRange("Ni x00 St"));

            ranges.Add(0x9801, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9803, this.GetRange("Ni x00 St"));

            ranges.Add(0xA801, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA803, this.GetRange("Ni x00 St"));


            ranges.Add(0x880D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x880C, this.GetRange("Ni x00 St"));

            ranges.Add(0x980D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x980C, this.GetRange("Ni x00 St"));

            ranges.Add(0xA80D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA80C, this.GetRange("Ni x00 St"));


            ranges.Add(0x8811, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8810, this.GetRange("Ni x00 St"));

            ranges.Add(0x9811, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9810, this.GetRange("Ni x00 St"));

            ranges.Add(0xA811, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA810, this.GetRange("Ni x00 St"));


            ranges.Add(0x8813, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8812, this.GetRange("Ni x00 St"));

            ranges.Add(0x9813, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9812, this.GetRange("Ni x00 St"));

            ranges.Add(0xA813, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA812, this.GetRange("Ni x00 St"));


            ranges.Add(0x880A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8806, this.GetRange("Ni x00 St"));

            ranges.Add(0x980A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9806, this.GetRange("Ni x00 St"));

            ranges.Add(0xA80A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA806, this.GetRange("Ni x00 St"));


            // This section repeats the Pt and Ni groups above with 9 instead of 8 as the second
            // hex digit of the code; only the codes change, the resolved names do not.
            ranges.Add(0x4900, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4902, this.GetRange("Pt x00 St"));

            ranges.Add(0x2900, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2902, this.GetRange("Pt x00 St"));

            ranges.Add(0x1900, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1902, this.GetRange("Pt x00 St"));

            ranges.Add(0x3900, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3902, this.GetRange("Pt x00 St"));


            ranges.Add(0x4907, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x490B, this.GetRange("Pt x00 St"));

            ranges.Add(0x2907, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x290B, this.GetRange("Pt x00 St"));

            ranges.Add(0x1907, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x190B, this.GetRange("Pt x00 St"));

            ranges.Add(0x3907, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x390B, this.GetRange("Pt x00 St"));


            ranges.Add(0x4908, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4904, this.GetRange("Pt x00 St"));

            ranges.Add(0x2908, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2904, this.GetRange("Pt x00 St"));

            ranges.Add(0x1908, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1904, this.GetRange("Pt x00 St"));

            ranges.Add(0x3908, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3904, this.GetRange("Pt x00 St"));


            ranges.Add(0x4909, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4905, this.GetRange("Pt x00 St"));

            ranges.Add(0x2909, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2905, this.GetRange("Pt x00 St"));

            ranges.Add(0x1909, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1905, this.GetRange("Pt x00 St"));

            ranges.Add(0x3909, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3905, this.GetRange("Pt x00 St"));


            ranges.Add(0x8901, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8903, this.GetRange("Ni x00 St"));

            ranges.Add(0x9901, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9903, this.GetRange("Ni x00 St"));

            ranges.Add(0xA901, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA903, this.GetRange("Ni x00 St"));


            ranges.Add(0x890D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x890C, this.GetRange("Ni x00 St"));

            ranges.Add(0x990D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x990C, this.GetRange("Ni x00 St"));

            ranges.Add(0xA90D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA90C, this.GetRange("Ni x00 St"));


            ranges.Add(0x8911, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8910, this.GetRange("Ni x00 St"));

            ranges.Add(0x9911, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9910, this.GetRange("Ni x00 St"));

            ranges.Add(0xA911, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA910, this.GetRange("Ni x00 St"));


            ranges.Add(0x8913, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8912, this.GetRange("Ni x00 St"));

            ranges.Add(0x9913, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9912, this.GetRange("Ni x00 St"));

            ranges.Add(0xA913, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA912, this.GetRange("Ni x00 St"));


            ranges.Add(0x890A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8906, this.GetRange("Ni x00 St"));

            ranges.Add(0x990A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9906, this.GetRange("Ni x00 St"));

            ranges.Add(0xA90A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xA906, this.GetRange("Ni x00 St"));


            // Same groups again, with F as the second hex digit of the code.
            ranges.Add(0x4F00, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4F02, this.GetRange("Pt x00 St"));

            ranges.Add(0x2F00, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2F02, this.GetRange("Pt x00 St"));

            ranges.Add(0x1F00, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1F02, this.GetRange("Pt x00 St"));

            ranges.Add(0x3F00, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3F02, this.GetRange("Pt x00 St"));


            ranges.Add(0x4F07, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4F0B, this.GetRange("Pt x00 St"));

            ranges.Add(0x2F07, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2F0B, this.GetRange("Pt x00 St"));

            ranges.Add(0x1F07, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1F0B, this.GetRange("Pt x00 St"));

            ranges.Add(0x3F07, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3F0B, this.GetRange("Pt x00 St"));


            ranges.Add(0x4F08, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4F04, this.GetRange("Pt x00 St"));

            ranges.Add(0x2F08, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2F04, this.GetRange("Pt x00 St"));

            ranges.Add(0x1F08, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1F04, this.GetRange("Pt x00 St"));

            ranges.Add(0x3F08, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3F04, this.GetRange("Pt x00 St"));


            ranges.Add(0x4F09, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x4F05, this.GetRange("Pt x00 St"));

            ranges.Add(0x2F09, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x2F05, this.GetRange("Pt x00 St"));

            ranges.Add(0x1F09, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x1F05, this.GetRange("Pt x00 St"));

            ranges.Add(0x3F09, this.GetRange("Pt x00 Cl"));
            ranges.Add(0x3F05, this.GetRange("Pt x00 St"));


            ranges.Add(0x8F01, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8F03, this.GetRange("Ni x00 St"));

            ranges.Add(0x9F01, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9F03, this.GetRange("Ni x00 St"));

            ranges.Add(0xAF01, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xAF03, this.GetRange("Ni x00 St"));


            ranges.Add(0x8F0D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8F0C, this.GetRange("Ni x00 St"));

            ranges.Add(0x9F0D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9F0C, this.GetRange("Ni x00 St"));

            ranges.Add(0xAF0D, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xAF0C, this.GetRange("Ni x00 St"));


            ranges.Add(0x8F11, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8F10, this.GetRange("Ni x00 St"));

            ranges.Add(0x9F11, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9F10, this.GetRange("Ni x00 St"));

            ranges.Add(0xAF11, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xAF10, this.GetRange("Ni x00 St"));


            ranges.Add(0x8F13, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8F12, this.GetRange("Ni x00 St"));

            ranges.Add(0x9F13, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9F12, this.GetRange("Ni x00 St"));

            ranges.Add(0xAF13, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xAF12, this.GetRange("Ni x00 St"));


            ranges.Add(0x8F0A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x8F06, this.GetRange("Ni x00 St"));

            ranges.Add(0x9F0A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0x9F06, this.GetRange("Ni x00 St"));

            ranges.Add(0xAF0A, this.GetRange("Ni x00 Cl"));
            ranges.Add(0xAF06, this.GetRange("Ni x00 St"));

            // These four codes end the table; unlike the groups above, each one maps to its own
            // distinct name.
            ranges.Add(0x0D01, this.GetRange("Type N"));
            ranges.Add(0x0D02, this.GetRange("Type E"));
            ranges.Add(0x0D05, this.GetRange("Type J"));
            ranges.Add(0x0D08, this.GetRange("Type K"));

            // Runs only after every entry was added; the table name is used verbatim as the outer
            // key and must not already exist in RangeDatabase.
            this.RangeDatabase.Add("Messart/-bereich AI RTD TC E-Kanal", ranges);
        }
        /// <summary>
        /// Same pattern as the first builder, for a second, smaller table of eight codes plus
        /// deactivated.
        /// </summary>
        private void CreateMeasurementTypeArea2()
        {
            var ranges = new Dictionary<int, Range>();
            ranges.Add(0x0000, this.GetRange("deactivated"));

            ranges.Add(0x0106, this.GetRange("± 5 V"));
            ranges.Add(0x0107, this.GetRange("1..5 V"));
            ranges.Add(0x0108, this.GetRange("0..10 V"));
            ranges.Add(0x0109, this.GetRange("± 10 V"));

            ranges.Add(0x0202, this.GetRange("0..20 mA"));
            ranges.Add(0x0203, this.GetRange("4..20 mA"));
            ranges.Add(0x0204, this.GetRange("± 20 mA"));

            // 0x0303 resolves to the same 4..20 mA name as 0x0203, so two codes in this table
            // share one catalogue entry.
            ranges.Add(0x0303, this.GetRange("4..20 mA"));

            // Registered under its own name, so lookups for this table never collide with codes in
            // the first one.
            this.RangeDatabase.Add("Messart/-bereich AI UI E-Kanal", ranges);
        }

        /// <summary>
        /// Builds the output table. Codes are added in descending order within each group, which
        /// has no effect on lookups by code.
        /// </summary>
        private void CreateOutputTypeArea()
        {
            var ranges = new Dictionary<int, Range>();
            ranges.Add(0x0000, this.GetRange("deactivated"));

            // Codes 0x0107 to 0x0109 reuse the same numbers and names as the second table, but in
            // a separate dictionary, so a caller must pick the table by name before looking up a
            // code.
            ranges.Add(0x0109, this.GetRange("± 10 V"));
            ranges.Add(0x0108, this.GetRange("0..10 V"));
            ranges.Add(0x0107, this.GetRange("1..5 V"));

            // The codes here are 0x0302 to 0x0304, whereas the second table uses 0x0202 to 0x0204
            // for the same names, so a code alone does not identify a range across tables.
            ranges.Add(0x0304, this.GetRange("± 20 mA"));
            ranges.Add(0x0302, this.GetRange("0..20 mA"));
            ranges.Add(0x0303, this.GetRange("4..20 mA"));

            // The last table added; after this, RangeDatabase holds the three new tables alongside
            // whatever the caller had put there before.
            this.RangeDatabase.Add("Output types/ranges", ranges);
        }
        #endregion
    }
}
