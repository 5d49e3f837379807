/*
 * Sets the port's NameOfStation from the response text, using the port found by the first index.
 * When that name equals the device's own NameOfStation, the port also receives the device's
 * ChassisId.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class LldpLocPortNosSnmpProcessor : SnmpMessageProcessor
    {
        public LldpLocPortNosSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.5.3791.1.2.1.1.6");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            
            IScannerPort port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.First);

            if (port == null)
            {
                return;
            }

            port.NameOfStation = variable.Data.ToString();
            // The string == comparison is ordinal and case-sensitive, so "Switch1" and "switch1"
            // do not match and the chassis ID is not copied.
            if (port.NameOfStation == device.NameOfStation)
            {
                port.ChassisId = device.ChassisId;
            }
        }
    }
}
