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

        /// <summary>
        /// The answer of an implicit record read; null for any other frame.
        /// </summary>
        public static PnioImplicitReadResponse PnioCmImplicitRead(this Packet packet) => packet.RpcDatagram()?.PnioCmImplicitRead;

        /// <summary>
        /// The answer of a record read through an AR; null for any other frame.
        /// </summary>
        public static PnioRead PnioRead(this Packet packet) => packet.RpcDatagram()?.PnioRead;

        /// <summary>
        /// The PNIO status of a PNIO answer (implicit read, read, write, connect, release or
        /// control); null for a frame that carries none.
        /// </summary>
        public static PnioStatus PnioStatus(this Packet packet)
        {
            var rpc = packet.RpcDatagram();
            return rpc == null ? null
                : rpc.PnioCmImplicitRead?.Status ?? rpc.PnioRead?.Status ?? rpc.PnioWrite?.Status ?? rpc.PnioConnect?.Status ?? rpc.PnioRelease?.Status ?? rpc.PnioControl?.Status;
        }
    }
}
