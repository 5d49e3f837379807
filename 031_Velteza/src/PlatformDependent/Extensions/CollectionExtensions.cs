using System.Collections.Generic;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Velteza.PlatformDependent.Extensions
{
    /// <summary>
    /// Conversions into the serializable collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// A new <see cref="SerializableCollection{T}"/> holding <paramref name="items"/>.
        /// </summary>
        public static SerializableCollection<T> ToSerializableCollection<T>(this IEnumerable<T> items)
        {
            return new SerializableCollection<T>(items);
        }
    }
}
