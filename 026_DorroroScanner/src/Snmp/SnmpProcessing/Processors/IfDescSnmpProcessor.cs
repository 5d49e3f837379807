/*
 * Handles responses for the interface description column. It records the value's text under the
 * device and the first OID index in the shared IfDescTable, so later processors can look ports up
 * by description.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class IfDescSnmpProcessor : SnmpMessageProcessor
    {
        public IfDescSnmpProcessor(ISnmpScanData snmpScanData) : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.2.2.1.2");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var variable = message.Variable;

            // No SNMP type check is made here: any data type is stored as its text form.
            var description = variable.Data.ToString();
            // Reads the index component chosen by OidIndexType.First, which becomes the key for
            // this description in the table.
            var oidIndex = variable.GetOidIndex(OidIndexType.First);


            SnmpScanData.IfDescTable.CreateAndAdd(device, oidIndex, description);
        }
    }
}
