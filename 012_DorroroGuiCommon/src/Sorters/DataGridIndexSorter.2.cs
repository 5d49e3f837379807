using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorroro.Gui.Common.Sorters
{
    /// <summary>
    ///     Vollständig auswechselbarer Sortieralgorithmus des DataGrids.
    /// </summary>    
    public class DataGridIndexSorter : IComparer
    {
        private readonly ListSortDirection direction;

        private readonly IEnumerable<object> comparedObjects;


        /// <summary>
        /// comparedObjects defines the order. It is enumerated again on every comparison, so each
        /// comparison costs time linear in its size.
        /// </summary>
        public DataGridIndexSorter(ListSortDirection direction, IEnumerable<object> comparedObjects)
        {
            this.direction = direction;
            this.comparedObjects = comparedObjects;
        }


        /// <summary>
        /// Vergleicht die Indexpositionen der Objekte über die Referenz. Nicht gefundene Objekte erhalten int.MaxValue.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public int Compare(object first, object second)
        {
            // Objects not found get int.MaxValue. They sort after all found objects when
            // ascending, before them when descending, and compare equal to each other.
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
            foreach (var cd in comparedObjects)
            {
                // Object == is reference identity, so an equal but distinct instance is not found.
                // With duplicates, the first occurrence wins.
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
