/*
 * Claims a packet only when it is a PNIO CM implicit read and the read-implicit processor also
 * reports a request for it; if either test fails the packet moves on, in the UDP sub-chain to
 * PnioClassifier.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class PnioCmImplicitReadClassifier : PacketClassifier
    {
        public PnioCmImplicitReadClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IsPnioCmImplicitRead() && ScannerProcessors.ReadImplicitProcessor.ContainsRequest(packet);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.ReadImplicitProcessor.ProcessReadImplicitResponse(packet);
        }
    }
}        
