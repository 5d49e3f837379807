using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.Utilities.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The items in a new serializable collection, as the domain's lists hold them.
        /// </summary>
        public static SerializableCollection<T> ToSerializableCollection<T>(this IEnumerable<T> items)
        {
            return Velteza.PlatformDependent.Extensions.CollectionExtensions.ToSerializableCollection(items);
        }

        /// <summary>
        /// Compares two collection values by their contents; sets ignore element order.
        /// </summary>
        public static bool CollectionsEqual(object self, object to)
        {
            var selfSet = self as HashSet<int>;
            var toSet = to as HashSet<int>;
            if (selfSet != null && toSet != null)
            {
                return selfSet.SetEquals(toSet);
            }

            var selfItems = self as IEnumerable;
            var toItems = to as IEnumerable;
            if (selfItems == null || toItems == null)
            {
                return false;
            }

            return selfItems.Cast<object>().SequenceEqual(toItems.Cast<object>());
        }

        /// <summary>
        /// Combines the hash codes of the items in order, so collections that are equal item by
        /// item hash alike.
        /// </summary>
        public static int SequenceHashCode(IEnumerable items)
        {
            return items.Cast<object>().Aggregate(0, (hash, item) => unchecked(31 * hash + (item == null ? 0 : item.GetHashCode())));
        }
    }
}
