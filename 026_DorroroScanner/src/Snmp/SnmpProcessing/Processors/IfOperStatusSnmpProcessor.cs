/*
 * Sets a port's active or inactive state from interface operational status responses. The port is
 * found by GetPortCompareDescription using the first index. A response with no matching port is
 * ignored.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class IfOperStatusSnmpProcessor : SnmpMessageProcessor
    {
        public IfOperStatusSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.2.2.1.8");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            Variable variable = message.Variable;

            IScannerPort port = SnmpScanData.Ports.GetPortCompareDescription(device, variable, OidIndexType.First);

            if (port == null)
            {
                return;
            }

            // Data that is not Integer32 leaves the port's state unchanged.
            if (variable.Data.TypeCode == SnmpType.Integer32)
            {
                int portState = (variable.Data as Integer32).ToInt32();

                // Only 1 maps to active. Any other integer, such as 2 or 7, maps to inactive.
                port.ScannerPortState = portState == 1 ? ScannerPortState.PORTSTATE_ACTIVE : ScannerPortState.PORTSTATE_INACTIVE;
            }
        }
    }
}
