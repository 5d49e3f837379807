/*
 * Registers a virtual access point's interface index in the wireless interface description table,
 * keyed by the device and the OID's first index.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Lextm.SharpSnmpLib;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class ScalanceWVirtualApInterfaceSnmpProcessor : SnmpMessageProcessor
    {
        public ScalanceWVirtualApInterfaceSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.3.6.1.4.1.4196.1.1.4.100.2.10.1.1.4";
        }

        public override void ProcessMessage(Dorroro.Domain.IDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var globalIndex = variable.GetOidIndex(OidIndexType.First);
            var interfaceIndex = 0;
            // Data that is not Integer32 leaves the interface index at 0, and the entry is still
            // created.
            if (variable.Data.TypeCode == SnmpType.Integer32) interfaceIndex = ((Integer32)(variable.Data)).ToInt32();

            SnmpScanData.WirelessIfDescTable.CreateAndAdd(device, globalIndex, interfaceIndex);
        }
    }
}
