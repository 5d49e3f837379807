/*
 * Stores SNMP response packets with their parsed message and OID prefix, and hands back all
 * responses from one source MAC for one prefix, removing them from the table as it does.
 */
using System.Collections.Generic;
using PcapDotNet.Packets;
using System.Linq;
using Lextm.SharpSnmpLib.Messaging;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;


namespace Dorroro.Scanner.DataStructures
{
    public class SnmpResponseTable : DataTable<SnmpResponseTableEntry>
    {
        public bool TryGetEntriesByOidAndMac(string mac, string oidPrefix, out List<SnmpResponseTableEntry> entries)
        {
            lock (CollectionLock)
            {
                // Matching runs on a copied list, so removing from Entries below does not disturb
                // the enumeration.
                entries = Entries.ToList().
                    Where(p => p.ResponsePacket.Ethernet.Source.ToString() == mac && p.OidPrefix == oidPrefix).ToList();
                // Find and remove happen under the same lock, so each response is handed to one
                // caller only.
                foreach(SnmpResponseTableEntry entry in entries)
                {
                    Entries.Remove(entry);
                }
            }
            // The list comes from ToList and is never null; callers must check Count to know
            // whether anything matched.
            return entries != null;
        }
    }

    public class SnmpResponseTableEntry : DataTableEntry
    {
        public SnmpResponseTableEntry(Packet packet, ISnmpMessage message, string oidPrefix)
        {
            OidPrefix = oidPrefix;
            ResponsePacket = packet;
            ResponseMessage = message;
        }
         
        /// <summary>
        /// Oid prefix - used to find a match in the request table
        /// </summary>
        public string OidPrefix { get; set; }

        /// <summary>
        /// Response packet
        /// </summary>
        public Packet ResponsePacket { get; set; }

        /// <summary>
        /// Response Message
        /// </summary>
        public ISnmpMessage ResponseMessage { get; set; }
    }
}
