using System.Collections.Generic;

namespace Dorroro.Scanner.Snmp.OidLists
{
    /// <summary>
    /// The trees of a topology walk: the local ports first (they create the ports), then their
    /// state and the LLDP remote data that links them.
    /// </summary>
    public class TopologyOidList : IOidList
    {
        public TopologyOidList()
        {
            OidList = new List<string>{
            "1.0.8802.1.1.2.1.3.7.1.3",
            "1.3.6.1.2.1.2.2.1.2",
            "1.0.8802.1.1.2.1.5.3791.1.2.1.1.6",
            "1.0.8802.1.1.2.1.5.4623.1.2.1.1.4",
            "1.3.6.1.2.1.2.2.1.8",
            "1.0.8802.1.1.2.1.4.1.1.4",
            "1.0.8802.1.1.2.1.4.1.1.5",
            "1.0.8802.1.1.2.1.4.1.1.7",
            "1.0.8802.1.1.2.1.5.3791.1.3.1.1.6"
            };
        }

        public List<string> OidList { get; private set; }
    }
}
