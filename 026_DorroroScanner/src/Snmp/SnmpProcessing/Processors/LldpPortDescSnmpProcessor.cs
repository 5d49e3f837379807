/*
 * Stores the text of the LLDP local port description on the port matched by the first index.
 * Responses for unknown ports are ignored.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpPortDescSnmpProcessor : SnmpMessageProcessor
    {
        public LldpPortDescSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.3.7.1.4");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            Variable variable = message.Variable;

            IScannerPort port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.First);

            if (port != null)
            {
                // Overwrites any earlier value, so the last response handled for a port wins.
                port.PortDesc = variable.Data.ToString();
            }
        }
    }
}
