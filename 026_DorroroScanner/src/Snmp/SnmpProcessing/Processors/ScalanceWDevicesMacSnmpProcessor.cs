/*
 * Sets the remote MAC of a wireless port from a MAC table response and adds it as a remote point.
 * The port is found by the OID's first index.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Domain_Port = Dorroro.Domain.IPort;
using DomainDevice = Dorroro.Domain.IDevice;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class ScalanceWDevicesMacSnmpProcessor : SnmpMessageProcessor
    {
        public ScalanceWDevicesMacSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.3.6.1.4.1.4196.1.1.4.100.2.6.5.1.3";
        }

        public override void ProcessMessage(DomainDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var port = SnmpScanData.WirelessPorts.GetPort(device, variable, OidIndexType.First);
            if (port != null)
            {
                port.RemoteMAC = variable.GetMacAddressFromData();
                // A null or empty MAC is replaced by the all-zero address, so RemoteMAC is never
                // left blank.
                port.RemoteMAC = string.IsNullOrEmpty(port.RemoteMAC) ? "00:00:00:00:00:00" : port.RemoteMAC;
                var remotePoint = new Dorroro.Domain.RemotePoint
                {
                    RemoteMAC = port.RemoteMAC,
                    RemChassisIdSubtype = 4
                };
                // The remote point carries the same MAC just set on the port and is stored under
                // key 1.
                port.RemotePoints.Add(1, remotePoint);
            }
        }
    }
}
