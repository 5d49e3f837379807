using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Scanner.DataStructures;

namespace Dorroro.TopologyControl.DataStructures
{
    /// <summary>
    /// Table of topology items (for instance connections seen added or removed since the last
    /// update), each kept in a <see cref="TopologyItemTableEntry{T}"/>; it lists the items themselves.
    /// </summary>
    public class TopologyItemTable<T> : DataTable<TopologyItemTableEntry<T>>, IEnumerable<T>
    {
        public void Add(T item)
        {
            Add(new TopologyItemTableEntry<T>(item));
        }

        /// <summary>
        /// Removes every entry that holds the item.
        /// </summary>
        public void Remove(T item)
        {
            List<TopologyItemTableEntry<T>> found;
            lock (CollectionLock)
            {
                found = Entries.Where(e => Equals(e.TopologyItem, item)).ToList();
            }
            foreach (var entry in found)
            {
                Remove(entry);
            }
        }

        /// <summary>
        /// Walks a copy taken under the table's lock, so the table may change meanwhile.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            List<T> items;
            lock (CollectionLock)
            {
                items = Entries.Select(e => e.TopologyItem).ToList();
            }
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
