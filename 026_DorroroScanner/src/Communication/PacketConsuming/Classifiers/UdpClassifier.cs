/*
 * Claims IPv4 packets whose protocol is UDP and forwards them, not to a processor, but to the
 * sub-chain that UdpClassifierSubFactory registers: SNMP, EPM, implicit read, PNIO, End.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Pn;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class UdpClassifier : PacketClassifier
    {
        public UdpClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IpProtocolEquals(IpV4Protocol.Udp);
        }

        public override void Handle(Packet packet)
        {
            SubClassifier.Classify(packet);
        }
    }
}
