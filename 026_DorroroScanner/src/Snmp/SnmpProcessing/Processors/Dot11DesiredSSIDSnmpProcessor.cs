/*
 * Collects the SSIDs that a device reports under 1.2.840.10036.1.1.1.9 into that device's list in
 * the shared Wi-Fi table, skipping duplicates.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class Dot11DesiredSSIDSnmpProcessor : SnmpMessageProcessor
    {
        public Dot11DesiredSSIDSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.2.840.10036.1.1.1.9");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            // Values of other types are ignored. The list from GetSsidListByDevice is changed in
            // place, so the SSID becomes visible to the wireless connection processor, which uses
            // the first entry to name ports.
            if (v.Data.TypeCode == SnmpType.OctetString)
            {
                var ssid = v.Data.ToString();

                var ssidList = SnmpScanData.WiFiTable.GetSsidListByDevice(device);

                if (!ssidList.Contains(ssid))
                {
                    ssidList.Add(ssid);
                }
            }
        }
    }
}
