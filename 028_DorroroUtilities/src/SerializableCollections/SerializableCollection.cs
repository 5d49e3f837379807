using System.Collections.Generic;

namespace Dorroro.Utilities.SerializableCollections
{
    /// <summary>
    /// The observable, XML-serializable collection of the framework under the name the product's
    /// code uses; items of interface type are written with their type name.
    /// </summary>
    public class SerializableCollection<T> : Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<T>
    {
        public SerializableCollection()
        {
        }

        public SerializableCollection(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
