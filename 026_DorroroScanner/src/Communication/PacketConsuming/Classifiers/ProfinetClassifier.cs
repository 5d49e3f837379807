/*
 * Claims Ethernet frames of type Profinet and hands them to its DCP sub-chain instead of to a
 * processor.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class ProfinetClassifier : PacketClassifier
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfinetClassifier" /> class
        /// </summary>
        /// <param name="scannerProcessors"></param>
        public ProfinetClassifier(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.EtherTypeEquals(EthernetType.Profinet);
        }

        /// <summary>
        /// SubClassifier is used without a null check, so it must be registered first, as
        /// ProfinetClassifierSubFactory does; frames the sub-chain rejects stop at its
        /// EndClassifier and do not come back to this chain.
        /// </summary>
        public override void Handle(Packet packet) 
        {
            this.SubClassifier.Classify(packet);
        }
    }
}
