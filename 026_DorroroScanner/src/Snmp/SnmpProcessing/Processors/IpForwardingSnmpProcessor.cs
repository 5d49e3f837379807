/*
 * Sets the device's IP forwarding flag from the 1.3.6.1.2.1.4.1 response.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class IpForwardingSnmpProcessor : SnmpMessageProcessor
    {
        public IpForwardingSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.4.1");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            // The value is compared as text, so only a value that prints as "1" gives true. Any
            // other value sets false, and each response overwrites the previous result.
            device.IsIpForwardingActive = v.Data.ToString() == "1";


        }
    }
}
