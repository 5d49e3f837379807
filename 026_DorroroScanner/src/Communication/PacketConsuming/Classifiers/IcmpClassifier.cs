/*
 * Claims IPv4 packets whose protocol field is ICMP and passes them to the ICMP processor. In the
 * IPv4 sub-chain it comes after the UDP classifier, so UDP packets are claimed before this check.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.IpV4;
using Dorroro.Scanner.Communication;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class IcmpClassifier : PacketClassifier
    {
        public IcmpClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IpProtocolEquals(IpV4Protocol.InternetControlMessageProtocol);
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.IcmpProcessor.ProcessIcmpResponse(packet);
        }
    }
}
