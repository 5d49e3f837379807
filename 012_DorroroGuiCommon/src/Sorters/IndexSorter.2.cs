/*
 * Orders items by their position in a sequence given at construction, so a grid can be sorted back
 * into that sequence's order. GetIndex walks the sequence and returns the zero-based position of
 * the first match. Items not found get int.MaxValue, so they come after every found item when
 * ascending and before them when descending. Each comparison scans the sequence twice, so the cost
 * grows with its length.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorroro.Gui.Common.Sorters
{
    /// <summary>
    ///     Vollständig auswechselbarer Sortieralgorithmus des DataGrids.
    /// </summary>    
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

            int retval;
            if (direction == ListSortDirection.Ascending)
            {
                retval = firstIndex.CompareTo(secondIndex);
            }
            else
            {
                retval = secondIndex.CompareTo(firstIndex);
            }

            return retval;
        }

        /// <summary>
        ///     Ermittelt die Indexposition des aktuellen Geräts innerhalb der Sortierung.
        /// </summary>
        /// <param name="comparedDevice"></param>
        /// <returns></returns>
        private int GetIndex(object comparedDevice)
        {
            var index = 0;

            foreach (var cd in devices)
            {
                // Both operands are typed object, so == compares references, and an equal but
                // distinct instance counts as not found.
                if (cd == comparedDevice)
                {
                    return index;
                }
                index++;
            }



            // Ansonsten kommt intmax (ungültiger Wert) zurück.
            return int.MaxValue;
        }
    }
}
