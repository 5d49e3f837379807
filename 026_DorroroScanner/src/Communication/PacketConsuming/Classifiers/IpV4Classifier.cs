/*
 * Claims Ethernet frames of type IPv4 but processes none itself: Handle forwards each one to its
 * sub-chain (UDP, then ICMP, then End in IpV4ClassifierSubFactory), so a sub-classifier must be
 * registered before use.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Transport;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class IpV4Classifier : PacketClassifier
    {
        public IpV4Classifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.EtherTypeEquals(EthernetType.IpV4);
        }

        public override void Handle(Packet packet)
        {
            SubClassifier.Classify(packet);
        }
    }
}
