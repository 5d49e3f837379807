namespace Velteza.Network.Profinet.Builders
{
    using System;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;
    using PcapDotNet.Packets.Pn;
    using PcapDotNet.Packets.PnDcp;

    /// <summary>
    /// Puts DCP messages into PROFINET real-time frames.
    /// </summary>
    public static class ProfinetPacketBuilder
    {
        /// <summary>
        /// Identify requests go with the identify frame id, all others with the get/set one.
        /// </summary>
        public static Packet BuildDcpPacket(string sourceMac, string destinationMac, PnDcpLayer dcpLayer)
        {
            var ethernet = new EthernetLayer { Source = new MacAddress(sourceMac), Destination = new MacAddress(destinationMac) };
            var frameId = dcpLayer.ServiceId == DcpServiceId.Identify ? PnioFrameId.Ident : PnioFrameId.DCPGetOrSet;
            return new PacketBuilder(ethernet, new PnLayer { FrameId = frameId }, dcpLayer).Build(DateTime.Now);
        }
    }
}
