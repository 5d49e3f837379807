/*
 * Stores the remote chassis ID subtype on the remote point found by port (second index) and remote
 * index (first index). LldpRemChassisIdSnmpProcessor reads this value to choose between a MAC
 * address and a station name.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpRemChassisIdSubtypeSnmpProcessor : SnmpMessageProcessor
    {
        public LldpRemChassisIdSubtypeSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.4.1.1.4");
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
            // The remote point is fetched or created before the type check, so a non-integer value
            // still creates it while leaving its subtype unchanged.
            IScannerRemotePoint remotePoint = SnmpScanData.RemotePoints.GetOrCreateRemotePoint(port, oidIndex);

            if (variable.Data.TypeCode == SnmpType.Integer32)
            {
                int remChassisIdSubtype = (variable.Data as Integer32).ToInt32();
                remotePoint.RemChassisIdSubtype = remChassisIdSubtype;
            }
        }
    }
}
