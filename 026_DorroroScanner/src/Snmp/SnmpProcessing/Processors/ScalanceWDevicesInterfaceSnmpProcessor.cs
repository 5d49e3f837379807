/*
 * Stores the interface value from a wireless device table response as the description of the
 * matching wireless port, found by the OID's first index.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Lextm.SharpSnmpLib;
using DomainDevice = Dorroro.Domain.IDevice;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class ScalanceWDevicesInterfaceSnmpProcessor : SnmpMessageProcessor
    {
        public ScalanceWDevicesInterfaceSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.3.6.1.4.1.4196.1.1.4.100.2.6.5.1.2";
        }

        public override void ProcessMessage(DomainDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var port = SnmpScanData.WirelessPorts.GetPort(device, variable, OidIndexType.First);
            if (port != null)
            {
                // Only Integer32 data is used, stored as decimal text, e.g. 3 becomes "3". A
                // missing port or another data type changes nothing.
                if (variable.Data.TypeCode == SnmpType.Integer32) port.PortDesc = ((Integer32)(variable.Data)).ToInt32().ToString();
            }
        }
    }
}
