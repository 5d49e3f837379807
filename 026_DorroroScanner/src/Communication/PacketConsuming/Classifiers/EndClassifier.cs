/*
 * Ends a classifier chain: IsValid accepts every packet and Handle does nothing, so a packet that
 * no earlier classifier claimed is dropped here instead of reaching a null NextClassifier.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class EndClassifier : PacketClassifier
    {
        public EndClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return true;
        }

        public override void Handle(Packet packet)
        {
            //End of Classifier
        }
    }
}
