/*
 * Sends packets through one call that takes no arguments and returns nothing.
 */
namespace Dorroro.Scanner.Communication.PacketProducing {
    using PcapDotNet.Packets;
    using Dorroro.Scanner.DataStructures;

    public interface IPacketSender {
        void SendPackets();
    }
}
