/*
 * Claims packets the IsEpm extension recognises and passes them to the EPM processor; in the UDP
 * sub-chain it is tried after SNMP and before the two PNIO classifiers.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class EpmClassifier : PacketClassifier
    {
        public EpmClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IsEpm();
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.EpmProcessor.ProcessEpmResponse(packet);
        }
    }
}
