/*
 * Records values of the OIDs configured in ScannerSettings.OidList into the device's wireless
 * data, with one entry per configured OID and one value per concrete OID received under it. Unlike
 * the other processors, it forwards the response to the next link after recording it, so a
 * response can be stored here and also handled by a later processor.
 */
using Dorroro.Utilities.SerializableCollections;
using Dorroro.Scanner.Snmp.OidLists;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;
using Lextm.SharpSnmpLib;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class WirelessDetailsProcessor : SnmpMessageProcessor
    {
        /// <summary>
        /// Refers to the same object as the base SnmpScanData property.
        /// </summary>
        private ISnmpScanData snmpScanData;

        public WirelessDetailsProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
            this.snmpScanData = snmpScanData;
        }



        public override bool IsValid(ISnmpResponse message)
        {
            // Accepts a response whose OID lies within the table of any configured OID, as checked
            // by ValidateSnmpOidTable.
            return snmpScanData.ScannerSettings.OidList.Oids.Any(p => p.Oid.ValidateSnmpOidTable(message.Oid));
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;



            // A configured OID matched with ValidateSnmpOid is preferred, and ValidateSnmpOidTable
            // is the fallback.
            OidEntry currentOid = snmpScanData.ScannerSettings.OidList.Oids.FirstOrDefault(p => message.Oid.ValidateSnmpOid(p.Oid));
            if (currentOid == null)
            {
                currentOid = snmpScanData.ScannerSettings.OidList.Oids.FirstOrDefault(p => p.Oid.ValidateSnmpOidTable(message.Oid));
            }
            // Returning here also skips the forwarding at the end.
            if (currentOid == null) { return; }

            // A null value is stored as an empty string.
            var data = v.Data == null ? string.Empty : v.Data.ToString();


            // The entry is looked up and created by the configured OID, so all rows of a table
            // share one entry.
            var wirelessEntry = device.ScannerWirelessData.ScannerWirelessEntries.FirstOrDefault(p => p.Oid == currentOid.Oid);
            if (wirelessEntry == null)
            {
                wirelessEntry = snmpScanData.DataManager.DomainFactory.CreateWirelessDataEntry();
                wirelessEntry.Name = currentOid.Name;
                wirelessEntry.Oid = currentOid.Oid;
                device.ScannerWirelessData.AddWirelessData(wirelessEntry);
            }

            var wirelessValue = wirelessEntry.ScannerWirelessEntryValues.FirstOrDefault(p => p.Oid == message.Oid);
            if (wirelessValue == null)
            {
                wirelessValue = snmpScanData.DataManager.DomainFactory.CreateWirelessDataEntryValue();
                wirelessValue.Oid = message.Oid;
                // OidEnd keeps the last dot, so an OID ending in .4.7 gives ".7".
                wirelessValue.OidEnd = message.Oid.Substring(message.Oid.LastIndexOf("."));

                wirelessEntry.AddWirelessEntryData(wirelessValue);
            }

            // The raw text is written first and is replaced when TranslateValue returns a
            // translation, so the latest response for an OID always overwrites its stored value.
            wirelessValue.Value = data;
            var translation = currentOid.TranslateValue(v.Data);
            if (translation != null)
            {
                wirelessValue.Value = translation.Value;
                wirelessValue.Translation = translation.Translation;
            }
            // IsAvailable is set on each recorded response and is never cleared here.
            wirelessEntry.IsAvailable = true;

            // The null-conditional call lets this link sit at the end of a chain.
            Next?.Process(device, message);
        }
    }
}
