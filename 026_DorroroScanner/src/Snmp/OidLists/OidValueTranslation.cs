/*
 * Pairs a raw value with its translated text, both stored as XML attributes.
 */
using System.Xml.Serialization;

namespace Dorroro.Scanner.Snmp.OidLists
{
    public class OidValueTranslation
    {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Translation { get; set; }
    }
}
