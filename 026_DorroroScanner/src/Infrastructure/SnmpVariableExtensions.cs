/*
 * Extension methods that read parts of an SNMP variable: a prefix test or a numeric component of
 * its OID text, the last four OID components as a dotted address, and the variable's data bytes
 * turned into a colon-separated lowercase hex string.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Lextm.SharpSnmpLib;

namespace Dorroro.Scanner.Infrastructure
{
    public static class SnmpVariableExtensions
    {
        public static bool StartsWithOid(this Variable snmpVariable, string oid)
        {
            return snmpVariable.Id.ToString().StartsWith(oid);
        }

        public static int GetOidIndex(this Variable snmpVariable, int indexType)
        {
            string[] splittedOid = snmpVariable.Id.ToString().Split(new char[] { '.' });
            // indexType counts from the end of the OID: 1 takes the last component, 2 the one
            // before it; int.Parse throws if that component is not a number.
            return int.Parse(splittedOid[splittedOid.Length - indexType]);
        }

        public static string GetIpAddressFromOid(this Variable snmpVariable)
        {
            string[] parts = snmpVariable.Id.ToString().Split(new[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
            string result = "0.0.0.0";
            if (parts.Count() >= 4)
            {
                result = string.Join(".", parts.Skip(System.Math.Max(0, parts.Count() - 4)));
            }
            return result;
        }

        public static string GetMacAddressFromData(this Variable snmpVariable)
        {
            return ConvertOctetStringToMacAddress(snmpVariable.Data.ToBytes());
        }

        private static string ConvertOctetStringToMacAddress(byte[] bytes)
        {
            // Every byte becomes three characters ("XX "), so Substring(6) drops the first two
            // bytes; the trailing space is trimmed before spaces become colons, and data shorter
            // than two bytes makes Substring throw.
            return ByteArrayToString(bytes, ' ').Substring(6).Trim().Replace(' ', ':').Replace('-', ':').ToLower(CultureInfo.InvariantCulture);
        }

        private static string ByteArrayToString(byte[] bytes, char joinChar)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("X2") + joinChar);
            }
            return sb.ToString();
        }
    }
}
