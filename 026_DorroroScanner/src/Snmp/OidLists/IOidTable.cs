/*
 * Exposes a dictionary keyed by OID string with SnmpOid values.
 */
namespace Dorroro.Scanner.Snmp.OidLists {
    using System.Collections.Generic;

    public interface IOidTable {
        Dictionary<string, SnmpOid> OidTable { get; }
    }
}
