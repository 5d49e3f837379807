/*
 * Claims packets whose frame ID is the DCP get-or-set ID and passes them to the DCP processor; in
 * ProfinetClassifierSubFactory's chain it runs only after the DCP identify check has declined.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Pn;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class DcpGetSetClassifier : PacketClassifier
    {
        public DcpGetSetClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.FrameIdEquals(PnioFrameId.DCPGetOrSet);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.DcpProcessor.ProcessDcpGetSet(packet);
        }
    }
}
