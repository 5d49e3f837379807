namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    using PcapDotNet.Packets;

    /// <summary>
    /// One frame sent or received.
    /// </summary>
    public interface IPacketData
    {
        Packet Packet { get; }
    }
}
