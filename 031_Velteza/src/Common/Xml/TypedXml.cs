using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Velteza.Services.Xml;

namespace Velteza.Common.Xml
{
    /// <summary>
    /// Writes and reads values whose declared type may be an interface: the element carries the
    /// concrete type name, and the value is written by the serializer of that type.
    /// </summary>
    internal static class TypedXml
    {
        private const string TypeAttribute = "Type";

        private static readonly XmlSerializerNamespaces emptyNamespaces = CreateEmptyNamespaces();

        /// <summary>
        /// Writes <paramref name="value"/> inside an element named <paramref name="elementName"/>.
        /// </summary>
        public static void Write(XmlWriter writer, string elementName, object value)
        {
            writer.WriteStartElement(elementName);
            if (value != null)
            {
                var type = value.GetType();
                writer.WriteAttributeString(TypeAttribute, type.FullName + ", " + type.Assembly.GetName().Name);
                XmlService.CreateInstanceOfXmlSerializer(type).Serialize(writer, value, emptyNamespaces);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the element named <paramref name="elementName"/> at the reader's position and returns its value.
        /// </summary>
        public static object Read(XmlReader reader, string elementName, Type declaredType)
        {
            reader.MoveToContent();
            var typeName = reader.GetAttribute(TypeAttribute);
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement(elementName);
                return null;
            }

            var type = string.IsNullOrEmpty(typeName) ? declaredType : ResolveType(typeName) ?? declaredType;
            reader.ReadStartElement(elementName);
            reader.MoveToContent();
            var value = XmlService.CreateInstanceOfXmlSerializer(type).Deserialize(reader);
            reader.MoveToContent();
            reader.ReadEndElement();
            return value;
        }

        private static Type ResolveType(string typeName)
        {
            var type = Type.GetType(typeName, false);
            if (type != null)
                return type;

            var fullName = typeName.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                            .Select(a => a.GetType(fullName, false))
                            .FirstOrDefault(t => t != null);
        }

        private static XmlSerializerNamespaces CreateEmptyNamespaces()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            return namespaces;
        }
    }
}
