using System.Collections.Generic;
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
    }
}
