// Stand-in replacement of Lextm.SharpSnmpLib written for this project: type codes and versions.
namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// BER tags of the SNMP data types and PDUs.
    /// </summary>
    public enum SnmpType
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        IPAddress = 0x40,
        Counter32 = 0x41,
        Gauge32 = 0x42,
        TimeTicks = 0x43,
        NoSuchObject = 0x80,
        NoSuchInstance = 0x81,
        EndOfMibView = 0x82,
        GetRequestPdu = 0xA0,
        GetNextRequestPdu = 0xA1,
        ResponsePdu = 0xA2,
    }

    /// <summary>
    /// The version field of a message: V1 is 0, V2 (v2c) is 1, V3 is 3.
    /// </summary>
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3,
    }
}
