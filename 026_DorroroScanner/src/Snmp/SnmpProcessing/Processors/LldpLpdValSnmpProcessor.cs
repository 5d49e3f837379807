/*
 * Stores a Gauge32 value from rows of 1.0.8802.1.1.2.1.5.3791.1.2.1.1.1 as the CableDelay of the
 * port identified by the row's OID.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    //this gets the cable dealy after a test cabling call
    public class LldpLpdValSnmpProcessor : SnmpMessageProcessor
    {
        public LldpLpdValSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.0.8802.1.1.2.1.5.3791.1.2.1.1.1");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;
            // The port is found from the variable with OidIndexType.First. When no port matches,
            // the response is dropped.
            var currentPort = SnmpScanData.Ports.GetPort(device, v, OidIndexType.First);

            if (currentPort != null)
            {
                if (v.Data.TypeCode == Lextm.SharpSnmpLib.SnmpType.Gauge32)
                {
                    // The unsigned value is cast to int, so a value above int.MaxValue, such as
                    // 4294967295, becomes negative (-1) in an unchecked context.
                    int time = (int)((v.Data as Lextm.SharpSnmpLib.Gauge32).ToUInt32());

                    currentPort.CableDelay = time;
                }
            }
        }
    }
}
