/*
 * Orders grid rows by their position in a given sequence instead of by a value they hold, in
 * either direction. Compare gets both positions from GetIndex and compares them, swapping the
 * operands for descending order.
 */
using Dorroro.Gui.Common.ViewModels;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorroro.Gui.Common.Sorters
{
    public class DataGridIndexSorter : IComparer
    {
        private readonly ListSortDirection direction;

        private readonly IEnumerable<object> comparedObjects;

        public DataGridIndexSorter(ListSortDirection direction, IEnumerable<object> comparedObjects)
        {
            this.direction = direction;
            this.comparedObjects = comparedObjects;
        }

        public int Compare(object first, object second)
        {
            int firstIndex = GetIndex(first);
            int secondIndex = GetIndex(second);

            int result = direction == ListSortDirection.Ascending ? firstIndex.CompareTo(secondIndex) : secondIndex.CompareTo(firstIndex);

            return result;
        }

        /// <summary>
        /// Scans the sequence from the start on every call and matches by reference. An object that
        /// is not found gets int.MaxValue, so it sorts after every found row when ascending and
        /// before them when descending.
        /// </summary>
        private int GetIndex(object comparedDevice)
        {
            int index = 0;

            foreach (var deviceObj in comparedObjects)
            {
                if (deviceObj == comparedDevice)
                {
                    return index;
                }

                index++;
            }

            return int.MaxValue;
        }
    }
}
