using System.Net;
using Velteza.Common.Extensions;

namespace Dorroro.Scanner.Utilities.Extensions
{
    /// <summary>
    /// Address checks of the ARP sweep and the subnet ranges.
    /// </summary>
    public static class IpAddressExtensions
    {
        /// <summary>
        /// A downward sweep has left the usable addresses of the start's subnet (it reached the
        /// network address or another subnet) and has to go on below the broadcast address.
        /// </summary>
        public static bool ShouldStartFromBroadcast(this IPAddress sweepAddress, IPAddress startAddress, IPAddress subnetMask)
        {
            var network = startAddress.GetNetworkAddress(subnetMask);
            return sweepAddress.Equals(network) || !sweepAddress.GetNetworkAddress(subnetMask).Equals(network);
        }

        /// <summary>
        /// A gateway is valid when it is an IPv4 address other than 0.0.0.0 and 255.255.255.255.
        /// </summary>
        public static bool IsValidGatewayAddress(this string gateway)
        {
            return IPAddress.TryParse(gateway, out var address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork &&
                   !address.Equals(IPAddress.Any) && !address.Equals(IPAddress.Broadcast);
        }
    }
}
