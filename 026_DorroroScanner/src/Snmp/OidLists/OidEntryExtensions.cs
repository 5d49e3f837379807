using System.Linq;
using Lextm.SharpSnmpLib;
using Dorroro.Utilities.SerializableCollections;

namespace Dorroro.Scanner.Snmp.OidLists
{
    public static class OidEntryExtensions
    {
        /// <summary>
        /// Reads a raw value as the entry's interpretation hint says: IP and MAC addresses as text,
        /// a bit field as the numbers of its set bits. A standard entry has no translation (null).
        /// </summary>
        public static OidValueTranslation TranslateValue(this OidEntry entry, ISnmpData data)
        {
            if (entry == null || data == null || entry.InterpretationHint == SnmpEntryType.Standard)
                return null;

            var bytes = data is IP ip ? ip.ToIPAddress().GetAddressBytes() : data is OctetString ? Content(data.ToBytes()) : null;
            if (bytes == null)
                return null;

            string translation;
            switch (entry.InterpretationHint)
            {
                case SnmpEntryType.IpAddress:
                    translation = string.Join(".", bytes.Select(b => b.ToString()));
                    break;
                case SnmpEntryType.MacAddress:
                    translation = string.Join(":", bytes.Select(b => b.ToString("x2")));
                    break;
                default:
                    translation = string.Join(",", Enumerable.Range(0, bytes.Length * 8).Where(i => (bytes[i / 8] & (0x80 >> (i % 8))) != 0));
                    break;
            }

            return new OidValueTranslation { Value = data.ToString(), Translation = translation };
        }

        /// <summary>
        /// The content octets of a BER encoding (after tag and length).
        /// </summary>
        private static byte[] Content(byte[] encoded)
        {
            int offset = (encoded[1] & 0x80) == 0 ? 2 : 2 + (encoded[1] & 0x7F);
            return encoded.Skip(offset).ToArray();
        }
    }
}
