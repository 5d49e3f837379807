/*
 * Stores the remote port ID text on the remote point found by port (second index) and remote index
 * (first index). It then asks the port to refresh its remote data.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpRemPortIdSnmpProcessor : SnmpMessageProcessor
    {
        public LldpRemPortIdSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.4.1.1.7");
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
            remotePoint.RemotePortID = variable.Data.ToString();

            // Runs after RemotePortID is set, so the refresh sees this value. Among these
            // processors only this one calls it, so remote data stored by later responses is not
            // followed by another refresh from here.
            port.UpdateRemoteData();
        }
    }
}
