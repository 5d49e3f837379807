using System.Collections.Generic;
using System.Linq;
using System.Net;

using Velteza.Common.Extensions;

namespace Dorroro.Domain.Extensions
{
    public static class DomainExtensions
    {
        /// <summary>
        /// Reads at most two items, so an endless sequence is safe. An empty sequence also counts
        /// as single.
        /// </summary>
        public static bool IsSingle<T>(this IEnumerable<T> enumerable)
        {
            var count = enumerable.Take(2).Count();

            return count <= 1;
        }

        public static string FindAvailableIPAddress(this Topology topology, IDevice device)
        {
            var freeIPAddress = string.Empty;
            var foundAddresses = new List<string>();
            var baseAddress = IPAddress.Parse(device.IPAddress);
            var currentIPAddress = baseAddress; 
            
            do
            {
                currentIPAddress = currentIPAddress.Increment();

                // check if the address is free
                if (!topology.ContainsIP(currentIPAddress.ToString()) && baseAddress.IsInSameSubnet(currentIPAddress, IPAddress.Parse(device.NetworkMask))
                    && baseAddress.IsInSameSubnet(currentIPAddress.Increment(), IPAddress.Parse(device.NetworkMask)))
                {
                    // found a free address that is in the valid address range
                    freeIPAddress = currentIPAddress.ToString();
                }
                else if (!baseAddress.IsInSameSubnet(currentIPAddress, IPAddress.Parse(device.NetworkMask)))
                {
                    // got out of range
                    currentIPAddress = baseAddress.GetNetworkAddress(IPAddress.Parse(device.NetworkMask));

                    // checks if there was an overflow
                    var isDuplicated = foundAddresses.Any(t => t == currentIPAddress.ToString());

                    // The network address was already recorded once, so the search has wrapped
                    // around the subnet and stops.
                    if (isDuplicated)
                    {
                        // if there was an overflow and we already checked every possibility, then we finish the method
                        break;
                    }
                }

                // Records each visited address; the wrap check above depends on it.
                foundAddresses.Add(currentIPAddress.ToString());
            }
            while (string.IsNullOrEmpty(freeIPAddress) && baseAddress.IsInSameSubnet(currentIPAddress, IPAddress.Parse(device.NetworkMask)));

            return freeIPAddress;
        }
    }
}
