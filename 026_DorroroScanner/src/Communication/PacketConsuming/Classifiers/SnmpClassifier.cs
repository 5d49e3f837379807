/*
 * Claims packets the IsSnmp extension recognises and passes them to the SNMP processor; it heads
 * the UDP sub-chain, so SNMP is tested before EPM and PNIO.
 */
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class SnmpClassifier : PacketClassifier
    {
        public SnmpClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet)
        {
            return packet.IsSnmp();
        }

        public override void Handle(Packet packet)
        {
            ScannerProcessors.SnmpProcessor.ProcessSnmpResponse(packet);
        }
    }
}
