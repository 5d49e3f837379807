using System;

namespace Velteza.UI.Common.Controls.EnhancedDataGridV2.Sorting
{
    /// <summary>
    /// Sorts text the way people read it: runs of digits compare by their number, so "dev2" comes
    /// before "dev10"; other characters compare ignoring case, and null sorts first.
    /// </summary>
    public class NaturalStringSorter : CustomSorter
    {
        public override int AscendingCompare(object x, object y)
        {
            return CompareStrings(x?.ToString(), y?.ToString());
        }

        public override int DescendingCompare(object x, object y)
        {
            // Arguments are swapped, so null sorts last in descending order.
            return CompareStrings(y?.ToString(), x?.ToString());
        }

        public int CompareStrings(string x, string y)
        {
            // This also covers both being null.
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    var startX = i;
                    var startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;

                    // Leading zeros are dropped, so the numbers compare without parsing and any
                    // length works. For "12" and "9", the longer run is larger, so 12 follows 9.
                    // "007" and "7" tie here.
                    var numberX = x.Substring(startX, i - startX).TrimStart('0');
                    var numberY = y.Substring(startY, j - startY).TrimStart('0');
                    var result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                        return result;
                }
                else
                {
                    var result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }

            // The string with fewer characters left sorts first. Ties such as "a7" and "a07", or
            // "A" and "a", fall back to ordinal order, so only equal strings give 0.
            return (x.Length - i).CompareTo(y.Length - j) != 0
                ? (x.Length - i).CompareTo(y.Length - j)
                : string.Compare(x, y, StringComparison.Ordinal);
        }
    }
}
