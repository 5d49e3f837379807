/*
 * Updates the wireless interface description entry for the OID's first index with the virtual
 * access point MAC read from the response.
 */
using Dorroro.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class ScalanceWVirtualApMacSnmpProcessor : SnmpMessageProcessor
    {
        public ScalanceWVirtualApMacSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.3.6.1.4.1.4196.1.1.4.100.2.10.1.1.3";
        }

        public override void ProcessMessage(IDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var globalIndex = variable.GetOidIndex(OidIndexType.First);
            var wlanMac = variable.GetMacAddressFromData();
            // Passes the MAC as read; unlike the device MAC processor, an empty value is not
            // replaced.
            SnmpScanData.WirelessIfDescTable.UpdateIfDesc(device, globalIndex, wlanMac);
        }
    }
}
