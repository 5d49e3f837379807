using System;
using System.Linq;
using System.Net;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.DataStructures
{
    /// <summary>
    /// Discovery entries holding IP, MAC, broadcast address and subnet mask. Used to find the entry
    /// covering a device's subnet and to spot IP address conflicts.
    /// </summary>
    public class DscTable : DataTable<DscTableEntry>
    {

        /// <summary>
        /// Try to find an entry in the Dsc Table based on an ip address
        /// </summary>
        /// <param name="ipAddress">Ip address</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetEntry(string ipAddress, out DscTableEntry entry)
        {
            lock (CollectionLock)
            {
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.IpAddress.ToString() == ipAddress);
            }
            return entry != null;
        }
        
        /// <summary>
        /// Try to find an entry in the Dsc Table based on ip address and network mask
        /// </summary>
        /// <param name="entry">The returned matching entry</param>
        /// <returns>A boolean indicating successful operation</returns>
        public bool TryGetIpAddress(IScannerDevice device, out DscTableEntry entry)
        {
            entry = null;
            // When communication with the device is not possible, no search runs and the result is
            // false.
            if (device.IsCommunicationPossible())
            {
                TryGetIpAddress(device.IpAddress, device.NetworkMask, out entry);
            }
            return entry != null;
        }
        
        /// <summary>
        /// Try to find an entry in the Dsc Table based on ip address and network mask
        /// </summary>
        /// <param name="ipAddress">Device ip address</param>
        /// <param name="subnetMask">Subnet mask</param>
        /// <param name="entry">The returned matching entry</param>
        /// <returns>A boolean indicating successful operation</returns>
        public bool TryGetIpAddress(string ipAddress, string subnetMask, out DscTableEntry entry)
        {
            entry = null;

            var hostAddressOk = IPAddress.TryParse(ipAddress, out IPAddress hostAddress);
            var subnetMaskAddressOk = IPAddress.TryParse(subnetMask, out IPAddress subnetMaskAddress);
            // If the address or the mask fails to parse, the method returns false without taking
            // the lock.
            if (hostAddressOk && subnetMaskAddressOk)
            {
                lock (CollectionLock)
                {
                    foreach (var entryInTable in Entries.ToList())
                    {
                        var entryBroadcast = entryInTable.Broadcast;
                        var entryNetworkAddress = entryInTable.Broadcast.GetNetworkAddress(entryInTable.SubnetMask);
                        var hostBroadcastAddress = hostAddress.GetBroadcastAddress(subnetMaskAddress);
                        var hostNetworkAddress = hostAddress.GetNetworkAddress(subnetMaskAddress);

                        if (hostAddress.IsInRange(entryNetworkAddress, entryBroadcast)
                            && entryBroadcast.IsInRange(hostNetworkAddress, hostBroadcastAddress)
                            && entryNetworkAddress.IsInRange(hostNetworkAddress, hostBroadcastAddress))
                        {
                            entry = entryInTable;
                            break;
                        }
                    }
                }
            }

            return entry != null;
        }

        /// <summary>
        /// Try to find an entry in the Dsc Table with the supplied ip address but a different Mac address
        /// </summary>
        /// <param name="macAddress">Mac address</param>
        /// <param name="ipAddress">Ip address</param>
        /// <returns>A boolean indicating that a match was found</returns>
        public bool TryGetEntry(string macAddress, string ipAddress, out DscTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Finds an entry holding this IP under a different MAC, which is an address
                // conflict. Both comparisons ignore case, so MACs differing only in letter case
                // count as the same device.
                entry = Entries.ToList()
                    .FirstOrDefault(p => p.IpAddress.ToString().Equals(ipAddress, StringComparison.InvariantCultureIgnoreCase) && 
                                        !p.MacAddress.Equals(macAddress, StringComparison.InvariantCultureIgnoreCase));
            }
            return entry != null;
        }
    }
}
