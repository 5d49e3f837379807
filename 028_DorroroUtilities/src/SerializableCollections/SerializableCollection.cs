using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorroro.Utilities.SerializableCollections
{
    /// <summary>
    /// An observable collection that XML-serializes its items (the framework's serializable collection).
    /// </summary>
    [Serializable]
    public class SerializableCollection<T> : Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<T>
    {
        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public SerializableCollection()
        {
        }

        /// <summary>
        /// Creates a collection holding <paramref name="items"/>.
        /// </summary>
        public SerializableCollection(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
