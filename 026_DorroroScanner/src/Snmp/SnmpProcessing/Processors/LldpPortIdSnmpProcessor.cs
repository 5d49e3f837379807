/*
 * Handles LLDP local port ID responses and, among these processors, is the only one that creates
 * ports. It looks up the device's port by the first index, used as the global index. If none is
 * found, it builds a new port, sets its index and PortID, and adds it to the device's list unless
 * the ID starts with "port-255". In every case it then resets the port's remote points.
 */
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpPortIdSnmpProcessor : SnmpMessageProcessor
    {
        public LldpPortIdSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.3.7.1.3");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            Variable variable = message.Variable;

            int oidIndex = variable.GetOidIndex(OidIndexType.First);

            List<IScannerPort> portList = SnmpScanData.Ports.GetPortListByDevice(device);
            IScannerPort port = SnmpScanData.Ports.GetPortByGlobalIndex(portList, oidIndex);

            // An existing port keeps its PortID; the incoming value is only applied to a newly
            // created port.
            if (port == null)
            {
                port = SnmpScanData.DataManager.DomainFactory.CreatePort();
                port.PortGlobalIndex = oidIndex;

                port.PortID = variable.Data.ToString();

                // A "port-255..." port is built but not added to the list. It still reaches
                // AddOrClearRemotePoints below.
                if (!port.PortID.StartsWith("port-255"))
                {
                    portList.Add(port);
                }
            }

            // Runs for existing ports, new ports and unlisted "port-255" ports alike.
            SnmpScanData.RemotePoints.AddOrClearRemotePoints(port);
        }
    }
}
