/*
 * Supplies a one-entry, dot-free OID list: the column that AllOidTable maps to IfPhysAddress.
 */
using System.Collections.Generic;

namespace Dorroro.Scanner.Snmp.OidLists
{
    public class ControllerOidList : IOidList
    {
        public ControllerOidList()
        {
            OidList = new List<string>{
            "1.3.6.1.2.1.2.2.1.6"};
        }

        public List<string> OidList { get; private set; }
    }
}
