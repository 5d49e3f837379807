/*
 * Finds pending request entries by the key a reply carries: RPC sequence number, DCP transaction
 * ID, ARP or ICMP target IP, destination MAC, or callback. Each lookup scans a snapshot of Entries
 * under CollectionLock and returns the first match. When nothing matches, entry is null and the
 * result is false.
 */
using System.Linq;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    public class RequestTable : DataTable<RequestTableEntry>
    {
        #region Methods

        public bool TryGetRpcEntry(uint sequenceNumber, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // The null-conditional chain turns packets without an RPC layer into a null
                // compared with the number, which is false, so those packets are skipped.
                entry = Entries.ToList().FirstOrDefault(p => p.RequestPacket?.Ethernet?.IpV4?.Udp?.Rpc?.SequenceNum == sequenceNumber);
            }

            return entry != null;
        }

        public bool TryGetDcpEntry(uint xid, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // && binds tighter than ||, so an entry matches when either its DCP Get/Set or its
                // DCP Identify request carries the xid.
                entry = Entries.ToList().FirstOrDefault(p => p.RequestPacket.Ethernet.Pn.DcpGetSet != null && p.RequestPacket.Ethernet.Pn.DcpGetSet.Xid == xid ||
                                                             p.RequestPacket.Ethernet.Pn.DcpIdentReq != null && p.RequestPacket.Ethernet.Pn.DcpIdentReq.Xid == xid);
            }

            return entry != null;
        }

        public bool TryGetArpEntry(string ipAddress, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Addresses are compared as text, so ipAddress must be in the same form the
                // address's ToString produces.
                entry = Entries.ToList().FirstOrDefault(p => p.RequestPacket.Ethernet.Arp != null && p.RequestPacket.Ethernet.Arp.TargetProtocolIpV4Address.ToString() == ipAddress);
            }

            return entry != null;
        }

        public bool TryGetIcmpEntry(string ipAddress, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                entry = Entries.ToList().FirstOrDefault(p => p.RequestPacket.Ethernet.IpV4.Icmp != null && p.RequestPacket.Ethernet.IpV4.Destination.ToString() == ipAddress);
            }

            return entry != null;
        }

        public bool TryGetEntryByDevice(IScannerDevice device, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                entry = Entries.ToList().FirstOrDefault(p => p.RequestPacket.Ethernet.Destination.ToString() == device.RoutingGatewayMac);
            }

            return entry != null;
        }

        public bool TryGetCallbackEntry(FrameCallback callback, out RequestTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Delegates compare equal when they have the same target and method list, so a new
                // delegate for the same method and object still matches.
                entry = Entries.ToList().FirstOrDefault(p => p.Callback == callback);
            }

            return entry != null;
        }

        #endregion
    }
}
