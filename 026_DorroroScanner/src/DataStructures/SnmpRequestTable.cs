using System.Linq;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    /// <summary>
    /// Table of outstanding SNMP requests, looked up by request id, OID prefix, target device or
    /// callback. Lookups search a copy made under CollectionLock.
    /// </summary>
    public class SnmpRequestTable : DataTable<SnmpRequestTableEntry>
    {
        /// <summary>
        /// Try to find an entry in the Snmp Request Table based on Request Id
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetSnmpEntry(int requestId, out SnmpRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // The request id comes from the PDU of the sent message. If ids repeat, the first
                // entry in table order is returned.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.RequestMessage.Scope.Pdu.RequestId.ToInt32() == requestId);
            }
            return entry != null;
        }

        /// <summary>
        /// Tries to find an entry in the Snmp Request Table by despatching
        /// on the object identifier
        /// </summary>
        /// <param name="oidPrefix">The supplied oid prefix</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetEntryByOid(string oidPrefix, out SnmpRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // This is exact string equality. An OID that only starts with the given prefix
                // does not match.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.OidPrefix == oidPrefix);
            }
            return entry != null;
        }

        /// <summary>
        /// Find entry by the destination Mac address of the device
        /// </summary>
        /// <param name="device">The device</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetEntryByDevice(IScannerDevice device, out SnmpRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // The destination MAC text is compared with device.ChassisId, so the chassis id
                // must be held in the same MAC text format.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.RequestPacket.Ethernet.Destination.ToString() == device.ChassisId);
            }
            return entry != null;
        }

        /// <summary>
        /// Returns the entry in the Snmp Request Table that corresponds to the supplied callback
        /// </summary>
        /// <param name="callback">The supplied callback</param>
        /// <param name="entry">The matching callback in the Snmp Request Table</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetCallbackEntry(SnmpCallback callback, out SnmpRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Delegate == compares target and method, so an equivalent delegate instance also
                // matches.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.Callback == callback);
            }
            return entry != null;
        }
    }
}
