/*
 * Records interface MAC addresses from physical address responses into IfMacAddresses, keyed by
 * device and first OID index. Only OctetString values are considered, and the all-zero address is
 * dropped.
 */
using System;
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class IfPhysAddressSnmpProcessor : SnmpMessageProcessor
    {
        public IfPhysAddressSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.2.2.1.6");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            Variable variable = message.Variable;

            if (variable.Data.TypeCode == SnmpType.OctetString)
            {
                var macAddress = variable.GetMacAddressFromData();
                // The comparison ignores case, and only the exact all-zero text is skipped. Any
                // other result, including an empty string, is added.
                if(!macAddress.Equals("00:00:00:00:00:00", StringComparison.InvariantCultureIgnoreCase))
                { 
                // The index is read only after the address passes the filter, so filtered
                // responses leave no trace in the table.
                int oidIndex = variable.GetOidIndex(OidIndexType.First);

                SnmpScanData.IfMacAddresses.Add(device, oidIndex, macAddress);
                }
            }

         }
    }
}
