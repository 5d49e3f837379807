namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    using PcapDotNet.Packets;

    public class PacketData : IPacketData
    {
        public PacketData(Packet packet)
        {
            this.Packet = packet;
        }

        public Packet Packet { get; }
    }
}
