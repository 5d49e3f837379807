/*
 * Fills in an interface's network mask from rows of 1.3.6.1.2.1.4.20.1.3, finding the interface by
 * the IP address read from the OID suffix.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class IpAdEntNetMaskSnmpProcessor : SnmpMessageProcessor
    {
        public IpAdEntNetMaskSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.4.20.1.3");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            if (v.Data.TypeCode == SnmpType.IPAddress)
            {
                var networkMask = v.Data.ToString();
                var ipAddress = v.GetIpAddressFromOid();
                if (!ipAddress.Equals("0.0.0.0", StringComparison.InvariantCultureIgnoreCase))
                {
                    var scannerInterface = device.ScannerInterfaces.FirstOrDefault(p => string.Equals(p.IpAddress, ipAddress, StringComparison.InvariantCultureIgnoreCase));
                    // A mask that is already set is never overwritten.
                    if (scannerInterface != null && string.IsNullOrEmpty(scannerInterface.NetworkMask))
                    {
                        scannerInterface.NetworkMask = networkMask;
                    }
                }
            }
        }
    }
}
