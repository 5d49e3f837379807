/*
 * Keeps a table of endpoint-mapper entries under a lock, each tying a scanner device to an RPC
 * handle, object and interface UUIDs, a target port and the byte order to use. Lookups identify a
 * device by its routing gateway MAC and IP address together, so two device objects with equal
 * values find the same entry. Remove reuses that lookup.
 */
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Rpc;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    public class EpmTable : DataTable<EpmTableEntry>
    {
        #region Methods

        public bool TryGetEntry(IScannerDevice device, out EpmTableEntry entry)
        {
            lock (CollectionLock)
            {
                // The search runs on a snapshot taken under CollectionLock and the first entry
                // with matching MAC and IP wins; entry is null when none matches.
                entry = Entries.ToList().FirstOrDefault(p => p.Device.RoutingGatewayMac == device.RoutingGatewayMac &&
                                                             p.Device.IpAddress == device.IpAddress);
            }

            return entry != null;
        }

        public void Remove(IScannerDevice device)
        {
            if (TryGetEntry(device, out var entry))
            {
                Remove(entry);
            }
        }

        #endregion
    }

    public class EpmTableEntry : DataTableEntry
    {
        #region Constructors

        public EpmTableEntry(IScannerDevice device, byte[] handle, RpcObjectUuid objectUuid, RpcObjectUuid interfaceUuid, Endianity endianity)
        {
            Device = device;
            Handle = handle;
            ObjectUuid = objectUuid;
            InterfaceUuid = interfaceUuid;
            Endianity = endianity;
        }

        #endregion

        #region Properties

        public IScannerDevice Device { get; set; }

        public byte[] Handle { get; set; }

        public RpcObjectUuid ObjectUuid { get; set; }

        public RpcObjectUuid InterfaceUuid { get; set; }

        public ushort TargetPort { get; set; }

        public Endianity Endianity { get; set; }

        public bool IsTemporary { get; set; }

        #endregion
    }
}
