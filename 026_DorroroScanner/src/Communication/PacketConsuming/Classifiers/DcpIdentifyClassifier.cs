/*
 * Claims packets whose frame ID is the DCP identify-or-hello ID and passes them to the DCP
 * processor's identify-response handling; it heads the sub-chain from
 * ProfinetClassifierSubFactory, so it is tried first.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Pn;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class DcpIdentifyClassifier : PacketClassifier
    {
        public DcpIdentifyClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.FrameIdEquals(PnioFrameId.DCPIdentifyOrHello);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.DcpProcessor.ProcessDcpIdentResponse(packet);
        }
    }
}
