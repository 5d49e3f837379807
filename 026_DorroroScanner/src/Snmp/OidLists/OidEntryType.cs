/*
 * Tags OID entries as standard, bit area, IP address or MAC address values.
 */
namespace Dorroro.Scanner.Snmp.OidLists {
    public enum OidEntryType {
        Standard,
        BitArea,
        IpAddress,
        MacAddress
    }
}
