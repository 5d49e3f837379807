/*
 * Builds three parameter tables in the shared RangeDatabase, each mapping integer codes to Range
 * entries taken from the passed Ranges dictionary. The constructor stores both dictionaries and
 * builds the tables immediately, so every key looked up must already be in Ranges before
 * construction.
 */
using System.Collections.Generic;
using System.Windows;

namespace Dorroro.IoModuleRanges
{
    public class ET200SPHAAllowedRanges
    {
        /// <summary>
        /// Both dictionaries are kept by reference, so the tables added below show up in the
        /// caller's RangeDatabase.
        /// </summary>
        public ET200SPHAAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
            CreateMeasurementTypes();
        }
        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a table name already exists, so running this
        /// a second time on the same database fails.
        /// </summary>
        public void CreateMeasurementTypes()
        {
            CreateOutputTypeAreaHart();
            CreateMeasurementTypeAreaHart2();
            CreateFMeasuring();
        }

        /// <summary>
        /// A missing key shows a message box and returns a new default Range, so building goes on.
        /// The code is then mapped to that empty Range rather than being left out.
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
        private void CreateOutputTypeAreaHart()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            ranges.Add(0, GetRange("deactivated"));
            ranges.Add(769, GetRange("0..20 mA"));
            ranges.Add(770, GetRange("4..20 mA"));
            // Several codes can share one key: 770 and 774 both map to the "4..20 mA" entry.
            ranges.Add(774, GetRange("4..20 mA"));
            ranges.Add(776, GetRange("0..10 mA"));
            RangeDatabase.Add("Output type/-area HART", ranges);
        }
        private void CreateMeasurementTypeAreaHart2()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            ranges.Add(0, GetRange("deactivated"));
            ranges.Add(770, GetRange("0..20 mA"));
            ranges.Add(771, GetRange("4..20 mA"));
            ranges.Add(775, GetRange("4..20 mA"));
            ranges.Add(776, GetRange("0..10 mA"));
            ranges.Add(514, GetRange("0..20 mA"));
            ranges.Add(515, GetRange("4..20 mA"));
            ranges.Add(519, GetRange("4..20 mA"));
            RangeDatabase.Add("Measurement type/-area HART 2", ranges);
        }
        private void CreateFMeasuring()
        {
            Dictionary<int, Range> ranges = new Dictionary<int, Range>();
            ranges.Add(2, GetRange("0..20 mA"));
            ranges.Add(3, GetRange("4..20 mA"));
            ranges.Add(7, GetRange("4..20 mA"));
            RangeDatabase.Add("F_ID_MEASURING_RANGE", ranges);
        }
    }
}
