using System.Collections.Generic;

namespace Dorroro.Scanner.Snmp.OidLists
{
    /// <summary>
    /// The topology walk followed by the wireless trees (SSID, connected clients); a walk that
    /// starts at the SSID tree reads only the wireless part.
    /// </summary>
    public class WirelessTopologyOidList : IOidList
    {
        public WirelessTopologyOidList()
        {
            OidList = new TopologyOidList().OidList;
            OidList.Add("1.2.840.10036.1.1.1.9");
            OidList.Add("1.3.6.1.4.1.4329.20.1.1.1.1.27.1.4.3.1.1.4");
        }

        public List<string> OidList { get; private set; }
    }
}
