/*
 * Claims every packet whose source MAC equals the address held by the data manager and drops it,
 * since Handle does nothing, so such packets never reach any classifier placed after this one.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Communication.PacketConsuming.Classifiers
{
    public class MacClassifier : PacketClassifier 
    {
        public MacClassifier(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override bool IsValid(Packet packet) 
        {
            return packet.SourceMacAddressEquals(ScannerProcessors.DataManager.MacAddress);
        }

        public override void Handle(Packet packet) 
        {
            //Ignore
        }
    }
}
