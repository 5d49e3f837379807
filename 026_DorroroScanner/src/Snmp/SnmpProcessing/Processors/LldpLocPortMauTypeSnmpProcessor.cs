/*
 * Copies an integer from the MAU type column onto the port found by the first index, as a
 * ScannerMauTypeState. Responses for unknown ports and non-integer data are ignored.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpLocPortMauTypeSnmpProcessor : SnmpMessageProcessor
    {
        public LldpLocPortMauTypeSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.5.4623.1.2.1.1.4");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            Variable variable = message.Variable;

            IScannerPort port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.First);

            if (port == null)
            {
                return;
            }

            if (variable.Data.TypeCode == SnmpType.Integer32)
            {
                int mauType = (variable.Data as Integer32).ToInt32();

                // A C# enum cast never checks its range. A value with no matching member, such as
                // 999, is stored as that raw number rather than rejected.
                port.MauType = (ScannerMauTypeState)mauType;
            }
        }
    }
}
