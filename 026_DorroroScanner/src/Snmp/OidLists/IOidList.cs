/*
 * Exposes a list of OID strings through a get-only property.
 */
namespace Dorroro.Scanner.Snmp.OidLists {
    using System.Collections.Generic;

    public interface IOidList {
        List<string> OidList { get; }
    }
}
