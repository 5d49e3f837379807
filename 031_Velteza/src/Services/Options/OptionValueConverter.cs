using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Velteza.Services.Xml;

namespace Velteza.Services.Options
{
    /// <summary>
    /// Turns option values into text and back: simple types by their invariant text, others as XML.
    /// </summary>
    internal static class OptionValueConverter
    {
        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        public static string ToText(Type type, object value)
        {
            if (IsSimple(type))
                return TypeDescriptor.GetConverter(type).ConvertToInvariantString(value);

            var serializer = XmlService.CreateInstanceOfXmlSerializer(type);
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false };
            using (var text = new StringWriter())
            {
                using (var writer = XmlWriter.Create(text, settings))
                    serializer.Serialize(writer, value);

                return text.ToString();
            }
        }

        public static object FromText(Type type, string text)
        {
            if (IsSimple(type))
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);

            var serializer = XmlService.CreateInstanceOfXmlSerializer(type);
            using (var reader = new StringReader(text))
                return serializer.Deserialize(reader);
        }
    }
}
