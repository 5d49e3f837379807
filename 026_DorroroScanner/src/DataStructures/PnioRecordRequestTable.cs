using System.Linq;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    /// <summary>
    /// Table of outstanding PNIO record requests. Each lookup copies the entries to a list under
    /// CollectionLock and returns the first match in table order.
    /// </summary>
    public class PnioRecordRequestTable : DataTable<PnioRecordRequestTableEntry>
    {
        public bool TryGetPnioEntry(uint sequenceNum, out PnioRecordRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Entries without a request packet are skipped. If several requests share a
                // sequence number, the first one in the table wins.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.RequestPacket != null && p.RequestPacket.RpcDatagram().SequenceNum == sequenceNum);
            }
            return entry != null;
        }

        public bool TryGetEntryByDevice(IScannerDevice device, out PnioRecordRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // The request is matched on the device's routing gateway MAC, not its own MAC,
                // together with its IP address.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.RequestPacket != null && 
                        p.RequestPacket.DestinationMacAddress() == device.RoutingGatewayMac && 
                        p.RequestPacket.DestinationIpAddress() == device.IpAddress);
            }
            return entry != null;
        }

        /// <summary>
        /// Returns the entry in the Pnio Record Request Table that corresponds to the supplied callback
        /// </summary>
        /// <param name="callback">The supplied callback</param>
        /// <param name="entry">The matching callback in the Pnio Record Request Table</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetCallbackEntry(FrameCallback callback, out PnioRecordRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Delegate == compares target and method, so a separately created delegate for the
                // same method and target also matches.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.Callback == callback);
            }
            return entry != null;
        }

        /// <summary>
        /// Try to find an entry by sequence number
        /// </summary>
        /// <param name="sequenceNumber">Sequence Number</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetRpcEntry(uint sequenceNumber, out PnioRecordRequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // When RequestPacket is null the lifted comparison is false, so those entries
                // never match.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.RequestPacket?.Ethernet.IpV4.Udp.Rpc.SequenceNum == sequenceNumber);
            }
            return entry != null;
        }
    }
}
