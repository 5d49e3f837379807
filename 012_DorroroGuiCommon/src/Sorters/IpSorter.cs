/*
 * Grid sorter that orders cells by IPv4 address value instead of text, supplying separate
 * ascending and descending comparisons to the CustomSorter base. Both compare the long from
 * ParseIpAddress, the descending one with its operands swapped.
 */
using System;
using Velteza.UI.Common.Controls.EnhancedDataGridV2.Sorting;

namespace Dorroro.Gui.Common.Sorters
{
    public class IpSorter : CustomSorter
    {
        private long ParseIpAddress(string ip)
        {
            long retval = 0;
            if (!string.IsNullOrEmpty(ip))
            {
                var ipParts = ip.Split('.');
                var pow = 3;
                foreach (var ipPart in ipParts)
                {
                    int val;
                    if (int.TryParse(ipPart, out val))
                    {
                        long byteVal = val * (long)Math.Pow(256, pow);
                        retval += byteVal;
                        pow--;
                    }
                }
            }
            return retval;

        }

        public override int AscendingCompare(object x, object y)
        {
            var firstVal = ParseIpAddress(x.ToString());
            var secondVal = ParseIpAddress(y.ToString());

            return firstVal.CompareTo(secondVal);
        }

        public override int DescendingCompare(object x, object y)
        {
            var firstVal = ParseIpAddress(x.ToString());
            var secondVal = ParseIpAddress(y.ToString());

            return secondVal.CompareTo(firstVal);
        }
    }
}
