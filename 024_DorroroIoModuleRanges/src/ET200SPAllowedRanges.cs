using System.Collections.Generic;

namespace Dorroro.IoModuleRanges
{
    /// <summary>
    /// Range tables of the ET 200SP modules, filled into the dictionaries RangeParser passes in.
    /// No file of this tree holds the ET 200SP range data, so this adds no tables yet: parameters of
    /// these modules get no range assignment until the data is supplied here.
    /// </summary>
    public class ET200SPAllowedRanges
    {
        public ET200SPAllowedRanges(Dictionary<string, Dictionary<int, Range>> rangeDatabase, Dictionary<string, Range> ranges)
        {
            RangeDatabase = rangeDatabase;
            Ranges = ranges;
        }

        public Dictionary<string, Dictionary<int, Range>> RangeDatabase { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }
    }
}
