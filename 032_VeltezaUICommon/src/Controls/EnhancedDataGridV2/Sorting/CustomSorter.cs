using System.Collections;
using System.ComponentModel;

namespace Velteza.UI.Common.Controls.EnhancedDataGridV2.Sorting
{
    /// <summary>
    /// A grid column sorter: compares two cell values in the column's current sort direction.
    /// </summary>
    public abstract class CustomSorter : IComparer
    {
        public ListSortDirection SortDirection { get; set; }

        public int Compare(object x, object y)
        {
            return SortDirection == ListSortDirection.Ascending ? AscendingCompare(x, y) : DescendingCompare(x, y);
        }

        public abstract int AscendingCompare(object x, object y);

        public abstract int DescendingCompare(object x, object y);
    }
}
