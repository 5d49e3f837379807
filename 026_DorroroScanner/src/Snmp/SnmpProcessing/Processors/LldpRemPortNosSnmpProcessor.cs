/*
 * Sets the remote point's RemoteNameOfStation from the remote port name column. The port is found
 * by the second index and the remote point by the first. A response for an unknown port is dropped
 * before any remote point is created.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpRemPortNosSnmpProcessor : SnmpMessageProcessor
    {
        public LldpRemPortNosSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.5.3791.1.3.1.1.6");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;

            IScannerPort port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.Second);

            if (port == null)
            {
                return;
            }

            int oidIndex = variable.GetOidIndex(OidIndexType.First);


            IScannerRemotePoint remotePoint = SnmpScanData.RemotePoints.GetOrCreateRemotePoint(port, oidIndex);
            // Overwrites any name written earlier by the chassis ID processor for the same remote
            // point.
            remotePoint.RemoteNameOfStation = variable.Data.ToString();
        }
    }
}
