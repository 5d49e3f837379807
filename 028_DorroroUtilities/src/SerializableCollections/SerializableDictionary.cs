using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorroro.Utilities.SerializableCollections
{
    /// <summary>
    /// The framework's XML-serializable dictionary under the name the program's own parts use.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Velteza.Services.SerializableCollections.SerializableDictionary<TKey, TValue>
    {
        /// <summary>
        /// Creates an empty dictionary.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// Creates a dictionary holding the entries of <paramref name="dictionary"/>.
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
