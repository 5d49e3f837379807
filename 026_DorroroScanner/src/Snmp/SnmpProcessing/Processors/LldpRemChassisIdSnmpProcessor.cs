/*
 * Handles remote chassis ID responses. The local port is found by the second index, and the remote
 * point by the first index through GetOrCreateRemotePoint. If the recorded subtype is the
 * MAC-address subtype, the data is read as a MAC address. Otherwise its text becomes the remote
 * station name. This relies on LldpRemChassisIdSubtypeSnmpProcessor having stored the subtype for
 * the same port and index first; if the ID arrives first, the subtype holds whatever the new
 * remote point started with.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpRemChassisIdSnmpProcessor : SnmpMessageProcessor
    {
        public LldpRemChassisIdSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.4.1.1.5");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;

            IScannerPort port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.Second);

            if (port == null)
            {
                return;
            }

            // The constant's name marks 4 as the MAC-address chassis ID subtype.
            const int chassieIdSubtypeMacAddress = 4;

            int oidIndex = variable.GetOidIndex(OidIndexType.First);
            IScannerRemotePoint remotePoint = SnmpScanData.RemotePoints.GetOrCreateRemotePoint(port, oidIndex);

            if (remotePoint.RemChassisIdSubtype == chassieIdSubtypeMacAddress)
            {
                remotePoint.RemoteMAC = variable.GetMacAddressFromData();
                // A null or empty result is replaced by the all-zero address, so RemoteMAC is
                // never empty after this branch.
                remotePoint.RemoteMAC = string.IsNullOrEmpty(remotePoint.RemoteMAC) ? "00:00:00:00:00:00" : remotePoint.RemoteMAC;
            }
            else
            {
                // Writes the same field that LldpRemPortNosSnmpProcessor sets, so whichever
                // response is handled last decides the name.
                remotePoint.RemoteNameOfStation = variable.Data.ToString();
            }

        }
    }
}
