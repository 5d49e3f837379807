/*
 * Claims frames whose Ethernet type is ARP and passes each to the ARP processor as a response; any
 * other packet is handed on by the base Classify to the next registered classifier.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class ArpClassifier : PacketClassifier
    {
        public ArpClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.EtherTypeEquals(EthernetType.Arp);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.ArpProcessor.ProcessArpResponse(packet);
        }
    }
}
