namespace Velteza.Network.Communication.Utilities
{
    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;
    using PcapDotNet.Packets.PnioCm;

    public static class PacketExtensions
    {
        /// <summary>
        /// The RPC datagram of a UDP frame, tagged or not; null for any other frame.
        /// </summary>
        public static RpcDatagram RpcDatagram(this Packet packet) =>
            (packet?.Ethernet?.EtherType == EthernetType.QTag ? packet.Ethernet.VLanTaggedFrame?.IpV4 : packet?.Ethernet?.IpV4)?.Udp?.Rpc;
    }
}
