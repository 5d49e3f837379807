/*
 * Wraps an SNMP response as the parsed message, its raw bytes, the OID string and the variable.
 */
namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain {
    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Messaging;

    public interface ISnmpResponse {
        ISnmpMessage Message { get; }
        byte[] Data { get; }
        string Oid { get; }
        Variable Variable { get; }
    }
}
