/*
 * Names the index positions that GetOidIndex and the port lookups use to read an OID.
 */
namespace Dorroro.Scanner.Snmp.OidLists
{
    public static class OidIndexType
    {
        public static int First = 1;
        public static int Second = 2;
    }
}
