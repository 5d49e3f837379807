using System.Collections.Generic;

namespace Dorroro.Scanner.Snmp.OidLists
{
    public class WirelessDetailsOidList : IOidList
    {
        public WirelessDetailsOidList()
        {
            // Holds the same seven dot-free OIDs, in the same order, as DetailsOidList. It does
            // not include the wireless connection MAC OID that appears in AllOidTable.
            OidList = new List<string>{
            "1.3.6.1.2.1.4.1",
            "1.0.8802.1.1.2.1.3.7.1.4",
            "1.3.6.1.2.1.1.1",
            "1.0.8802.1.1.2.1.5.3791.1.2.1.1.1",
            "1.3.6.1.2.1.4.20.1.2",
            "1.3.6.1.2.1.4.20.1.3",
            "1.3.6.1.2.1.2.2.1.6"
               
            };
        }

        public List<string> OidList { get; private set; }
    }
}
