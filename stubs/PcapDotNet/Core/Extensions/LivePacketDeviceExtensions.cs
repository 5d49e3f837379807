// Stand-in replacement of the PcapDotNet capture library, written for this project from its callers.
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.StandIn;

namespace PcapDotNet.Core.Extensions
{
    public static class LivePacketDeviceExtensions
    {
        /// <summary>
        /// The MAC address of the adapter behind the device: this computer's on the stand-in network.
        /// </summary>
        public static MacAddress GetMacAddress(this LivePacketDevice device) => StandInNetwork.PcMacAddress;
    }
}
