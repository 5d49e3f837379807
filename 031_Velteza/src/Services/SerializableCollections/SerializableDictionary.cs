using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Velteza.Common.Xml;

namespace Velteza.Services.SerializableCollections
{
    /// <summary>
    /// A dictionary that XML-serializes as Item/Key/Value elements; keys and values may be of interface types.
    /// </summary>
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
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

        /// <inheritdoc />
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader)
        {
            // IsEmptyElement must be read before ReadStartElement moves past the element; an empty
            // <dictionary/> has no end tag, so ReadEndElement would throw on it.
            var isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                // Elements other than Item, and empty Items, are skipped whole, so unknown content
                // does not stop the read.
                if (reader.LocalName != "Item" || reader.IsEmptyElement)
                {
                    reader.Skip();
                    reader.MoveToContent();
                    continue;
                }

                reader.ReadStartElement("Item");
                var key = (TKey)TypedXml.Read(reader, "Key", typeof(TKey));
                var value = (TValue)TypedXml.Read(reader, "Value", typeof(TValue));
                // The indexer is used, so for a duplicate key the last value wins and nothing
                // throws.
                this[key] = value;
                reader.MoveToContent();
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            // Consumes the dictionary's own end tag, leaving the reader after the element as
            // XmlSerializer expects.
            reader.ReadEndElement();
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer)
        {
            // Only the items are written; XmlSerializer writes the wrapping element itself.
            foreach (var pair in this)
            {
                writer.WriteStartElement("Item");
                TypedXml.Write(writer, "Key", pair.Key);
                TypedXml.Write(writer, "Value", pair.Value);
                writer.WriteEndElement();
            }
        }
    }
}
