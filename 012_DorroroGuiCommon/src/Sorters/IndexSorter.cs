/*
 * Orders objects by their position in the supplied sequence, reversing the result when the
 * direction is descending. Compare takes each object's index from GetIndex, which walks the
 * sequence again on every call.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Sorters
{
    public class IndexSorter : IComparer
    {
        private readonly ListSortDirection direction;
        private readonly IEnumerable<object> devices;

        public IndexSorter(ListSortDirection direction, IEnumerable<object> devices)
        {
            this.direction = direction;
            this.devices = devices;
        }

        public int Compare(object first, object second)
        {
            var firstIndex = GetIndex(first);
            var secondIndex = GetIndex(second);

            int compareValue;
            if ((direction == ListSortDirection.Ascending))
            {
                compareValue = firstIndex.CompareTo(secondIndex);
            }
            else
            {
                // Swapping the operands reverses the order, so objects missing from the sequence
                // sort first when descending.
                compareValue = secondIndex.CompareTo(firstIndex);
            }
            return compareValue;
        }

        /// <summary>
        /// Matches by reference; with devices [a, b, c], c gives 2, while any missing object gives
        /// int.MaxValue, so two missing objects compare as equal.
        /// </summary>
        private int GetIndex(object comparedDevice)
        {
            var index = 0;
            foreach (var device in devices)
            {
                if (device == comparedDevice)
                    return index;
                index++;
            }
            return int.MaxValue;
        }
    }
}
