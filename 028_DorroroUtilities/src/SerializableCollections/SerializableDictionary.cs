using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Dorroro.Utilities.SerializableCollections
{
    /// <summary>
    /// A dictionary that XML-serializes as Item/Key/Value elements (the framework's serializable dictionary).
    /// </summary>
    [Serializable]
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

        /// <summary>
        /// Creates a dictionary from serialized data.
        /// </summary>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
