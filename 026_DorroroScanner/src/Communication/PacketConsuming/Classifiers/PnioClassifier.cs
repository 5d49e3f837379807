/*
 * Claims a packet when IsPnio recognises it or when the PNIO processor reports a request for it,
 * then passes it to that processor; either test alone is enough.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class PnioClassifier : PacketClassifier
    {
        public PnioClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IsPnio() || ScannerProcessors.PnioProcessor.ContainsRequest(packet);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.PnioProcessor.ProcessPnioResponse(packet);
        }
    }
}
