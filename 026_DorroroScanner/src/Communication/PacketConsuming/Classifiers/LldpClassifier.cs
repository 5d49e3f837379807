/*
 * Claims frames whose Ethernet type is the discovery-protocol type and passes them to the LLDP
 * processor; frames it rejects continue through the base Classify to the next classifier in the
 * chain.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class LldpClassifier : PacketClassifier
    {
        public LldpClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.EtherTypeEquals(EthernetType.DiscoveryProtocol);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.LldpProcessor.ProcessLldpResponse(packet);
        }
    }
        
}
