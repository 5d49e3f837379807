/*
 * Stores SNMP interface entries keyed by device and IfDescIndex, with the devices compared by
 * reference. Each lookup copies Entries into a list while holding CollectionLock and returns the
 * first match. TryGetIfMac instead matches on IfIndex. The create and update methods build on
 * TryGetEntry, and the lookup and the Add are separate steps.
 */
using Velteza.Scanner.Domain.Interfaces;
using System.Linq;

namespace Dorroro.Scanner.DataStructures
{
    public class SnmpIfDescTable : DataTable<SnmpIfDescTableEntry>
    {
        public bool TryGetEntry(IScannerDevice device, int ifDescIndex, out SnmpIfDescTableEntry selectedEntry)
        {
            lock (CollectionLock)
                selectedEntry = Entries.ToList().FirstOrDefault(p => p.Device == device && p.IfDescIndex == ifDescIndex);

            return selectedEntry != null;
        }

        public bool TryGetIfDescription(IScannerDevice device, int ifDescIndex, out string description)
        {
            SnmpIfDescTableEntry entry;

            lock (CollectionLock)
                entry = Entries.ToList().FirstOrDefault(p => p.Device == device && p.IfDescIndex == ifDescIndex);

            // A missing entry yields an empty string along with a false result.
            description = string.Empty;

            if (entry != null)
                description = entry.IfDesc;

            return entry != null;
        }

        public bool TryGetIfMac(IScannerDevice device, int ifIndex, out SnmpIfDescTableEntry selectedEntry)
        {
            lock (CollectionLock)
                selectedEntry = Entries.ToList().FirstOrDefault(p => p.Device == device && p.IfIndex == ifIndex);

            return selectedEntry != null;
        }

        /// <summary>
        /// Adds an entry only if none exists for this device and index. An existing entry keeps its
        /// old IfDesc; use UpdateIfDesc to change it.
        /// </summary>
        public void CreateAndAdd(IScannerDevice device, int portIfDescIndex, string ifDesc)
        {
            SnmpIfDescTableEntry entry;

            if (!TryGetEntry(device, portIfDescIndex, out entry))
            {
                entry = new SnmpIfDescTableEntry(device, portIfDescIndex, ifDesc);
                Add(entry);
            }
        }

        /// <summary>
        /// Unlike the description overload, this one also updates IfIndex on an existing entry.
        /// </summary>
        public void CreateAndAdd(IScannerDevice device, int portIfDescIndex, int ifIndex)
        {
            SnmpIfDescTableEntry entry;

            if (!TryGetEntry(device, portIfDescIndex, out entry))
            {
                entry = new SnmpIfDescTableEntry(device, portIfDescIndex, ifIndex);
                Add(entry);
            }
            else
            {
                entry.IfIndex = ifIndex;
            }
        }

        /// <summary>
        /// Does nothing when no entry exists for the device and index.
        /// </summary>
        public void UpdateIfDesc(IScannerDevice device, int portIfDescIndex, string ifDesc)
        {
            SnmpIfDescTableEntry entry;

            if (TryGetEntry(device, portIfDescIndex, out entry))
            {
                entry.IfDesc = ifDesc;
            }
        }
    }
}
