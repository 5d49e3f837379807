using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Velteza.Services.Xml;

namespace Dorroro.Utilities.SerializableCollections
{
	///<Summary>
	/// A serializable dictionary.
	///</Summary>
	[Serializable]
	[XmlRoot("dictionary")]
	public class EnhancedSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		///<Summary>
		/// Default XmlSerializable method. Not implemented.
		///</Summary>
		public XmlSchema GetSchema()
		{
			// IXmlSerializable expects null here.
			return null;
		}

		///<Summary>
		/// Reads a serializable dictionary. This method creates a serializer for TKey and TValue to handle the values.
		///</Summary>
		///<param name="reader">The XML document reader to use.</param>
		public void ReadXml(XmlReader reader)
		{
			// Expected shape: <Item><Key>k</Key><Value>v</Value></Item>, repeated inside the
			// wrapper element.
			XmlSerializer keySerializer = XmlService.CreateInstanceOfXmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = XmlService.CreateInstanceOfXmlSerializer(typeof(TValue));
			bool wasEmpty = reader.IsEmptyElement;
			// An empty wrapper such as <dictionary/> has no end tag, so reading stops after
			// consuming it.
			reader.Read();
			if (wasEmpty)
			{
				return;
			}
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				reader.ReadStartElement("Item");
				reader.ReadStartElement("Key");
				TKey tmpKey = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadStartElement("Value");
				TValue tmpValue = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();
				// Add throws on a duplicate key, so a file repeating a key fails to load.
				this.Add(tmpKey, tmpValue);

				reader.ReadEndElement();
				// Skips whitespace between items so the loop sees the next Item or the wrapper's
				// end tag.
				reader.MoveToContent();
			}
			// Consumes the wrapper's end tag so the outer reader resumes after this element.
			reader.ReadEndElement();
		}

		///<Summary>
		/// Writes the serializable dictionary. This method creates a serializer for TKey and TValue to handle the values.
		///</Summary>
		///<param name="writer">The XML document writer to use.</param>
		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer = XmlService.CreateInstanceOfXmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = XmlService.CreateInstanceOfXmlSerializer(typeof(TValue));
			// Only the items are written; XmlSerializer writes the wrapper element.
			foreach (TKey key in this.Keys)
			{
				writer.WriteStartElement("Item");

				writer.WriteStartElement("Key");
				keySerializer.Serialize(writer, key);
				writer.WriteEndElement();

				writer.WriteStartElement("Value");
				TValue value = this[key];
				valueSerializer.Serialize(writer, value);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
		}

		///<Summary>
		/// Initializes a new instance of EnhancedSerializableDictionary`2.
		///</Summary>
		///<param name="dictionary">A dctionary used to initialize the new instance.</param>
		public EnhancedSerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
		{
		}

		///<Summary>
		/// Initializes a new instance of EnhancedSerializableDictionary`2.
		///</Summary>
		public EnhancedSerializableDictionary()
		{
		}

		///<Summary>
		/// Initializes a new instance of EnhancedSerializableDictionary`2.
		///</Summary>
		protected EnhancedSerializableDictionary(SerializationInfo info, StreamingContext ctx) : base(info, ctx)
		{
		}
	}
}
