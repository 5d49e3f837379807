/*
 * Handles LLDP frame-error counter responses for this OID. It resolves the device's port from the
 * OID's first index and stores the Counter32 value as that port's received frame errors.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using System;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    using DomainDevice = Dorroro.Domain.IDevice;

    public class LldpFrameErrorsSnmpProcessor : SnmpMessageProcessor
    {
        public LldpFrameErrorsSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
            Oid = ".1.0.8802.1.1.2.1.2.7.1.3";
        }

        public override void ProcessMessage(DomainDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;
            var port = SnmpScanData.Ports.GetPort(device, variable, OidIndexType.First);
            if (port != null)
            {
                // Values of any other SNMP type are ignored, which leaves the previous count in
                // place.
                if (variable.Data.TypeCode == SnmpType.Counter32)
                {
                    var frameErrors = ((Counter32)(variable.Data)).ToUInt32();
                    port.RxPortErrorsFrames = frameErrors;
                }
            }
        }
    }
}
