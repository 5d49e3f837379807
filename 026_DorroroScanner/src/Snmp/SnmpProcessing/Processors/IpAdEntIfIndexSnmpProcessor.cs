/*
 * Handles rows of 1.3.6.1.2.1.4.20.1.2, each of which ties an IP address (read from the OID by
 * GetIpAddressFromOid) to an interface index. The address is stored on the interface that owns the
 * matching port, but only when that interface has no address yet. The ports of that interface then
 * get their ChassisId replaced by the MAC recorded for the index in IfMacAddresses.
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
    public class IpAdEntIfIndexSnmpProcessor : SnmpMessageProcessor
    {
        public IpAdEntIfIndexSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.4.20.1.2");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            if (v.Data.TypeCode == SnmpType.Integer32)
            {
                var ifIndex = (v.Data as Integer32).ToInt32();
                // The port lookup uses the index plus one, while the MAC lookup below keeps the
                // reported index: an ifIndex of 4 looks up port 5 but MAC entry 4.
                var currentIfIndex = ifIndex + 1;
                var ipAddress = v.GetIpAddressFromOid();


                var port = SnmpScanData.Ports.GetPortByDescription(device, currentIfIndex);
                if (port != null)
                {
                    var scannerInterface = device.ScannerInterfaces.FirstOrDefault(p => p.ScannerPorts.Contains(port));
                    // Only the first address seen for an interface is kept. The MAC update runs
                    // only together with that first assignment, so later rows for the same
                    // interface change nothing.
                    if (scannerInterface != null && string.IsNullOrEmpty(scannerInterface.IpAddress))
                    {
                        scannerInterface.IpAddress = ipAddress;

                        //in a bridge ortMap is this the mac from the original interface. we need the one from the current interface
                        UpdateInterfaceMacAddress(device, ifIndex, scannerInterface);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites ChassisId on every port of the interface when IfMacAddresses has an entry for
        /// this device and index; otherwise the ports keep their current value.
        /// </summary>
        private void UpdateInterfaceMacAddress(IScannerDevice device, int ifIndex, IScannerInterface currentInterface)
        {

            var mac = string.Empty;
            if (SnmpScanData.IfMacAddresses.TryGetValue(device, ifIndex, out mac))
            {
                foreach (var port in currentInterface.ScannerPorts)
                {
                    port.ChassisId = mac;
                }
            }
        }
    }
}
