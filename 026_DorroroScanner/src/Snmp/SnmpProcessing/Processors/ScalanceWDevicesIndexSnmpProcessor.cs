/*
 * Creates or refreshes a device's wireless port from an index-table response. The OID's first
 * index is the port's global index. If the device's wireless port list has no port with that
 * index, a new forwarding port is created and added. Every processed port then has its remote
 * points cleared.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Domain_Port = Dorroro.Domain.IPort;
using DomainDevice = Dorroro.Domain.IDevice;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    using Lextm.SharpSnmpLib;

    public class ScalanceWDevicesIndexSnmpProcessor : SnmpMessageProcessor
    {
        public ScalanceWDevicesIndexSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.3.6.1.4.1.4196.1.1.4.100.2.6.5.1.1";
        }

        public override void ProcessMessage(DomainDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var portIndex = variable.GetOidIndex(OidIndexType.First);
            var ports = SnmpScanData.WirelessPorts.GetPortListByDevice(device);
            var port = SnmpScanData.WirelessPorts.GetPortByGlobalIndex(ports, portIndex);
            if (port == null)
            {
                port = new Dorroro.Domain.Port
                {
                    IsWireless = true,
                    PortGlobalIndex = portIndex,
                    OperStatus = Dorroro.Domain.PortState.Forwarding
                };
                if (variable.Data.TypeCode == SnmpType.Integer32)
                {
                    var interfaceIndex = ((Integer32)(variable.Data)).ToInt32();
                    // An integer value becomes a zero-padded ID, e.g. 7 becomes "port-007".
                    // Non-integer data leaves PortID unset.
                    port.PortID = "port-" + interfaceIndex.ToString("D3");
                }
                port.NameOfStation = device.DeviceName + " (WiFi)";
                ports.Add(port);
            }
            // Runs for new and existing ports alike, so remote points from earlier responses are
            // dropped.
            port.RemotePoints.Clear();
        }
    }
}
