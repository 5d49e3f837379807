using System;
using System.Net;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// IPv4 address arithmetic.
    /// </summary>
    public static class IPAddressExtensions
    {
        /// <summary>
        /// The broadcast address of the subnet of <paramref name="address"/>.
        /// </summary>
        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            return FromUInt(ToUInt(address) | ~ToUInt(subnetMask));
        }

        /// <summary>
        /// The network address of the subnet of <paramref name="address"/>.
        /// </summary>
        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            return FromUInt(ToUInt(address) & ToUInt(subnetMask));
        }

        /// <summary>
        /// True when both addresses lie in the same subnet.
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress subnetMask)
        {
            var mask = ToUInt(subnetMask);
            return (ToUInt(address) & mask) == (ToUInt(other) & mask);
        }

        /// <summary>
        /// The next address (wrapping after 255.255.255.255).
        /// </summary>
        public static IPAddress Increment(this IPAddress address)
        {
            return FromUInt(unchecked(ToUInt(address) + 1));
        }

        /// <summary>
        /// The previous address (wrapping before 0.0.0.0).
        /// </summary>
        public static IPAddress Decrement(this IPAddress address)
        {
            return FromUInt(unchecked(ToUInt(address) - 1));
        }

        /// <summary>
        /// True when <paramref name="address"/> lies between <paramref name="start"/> and <paramref name="end"/>, both included.
        /// </summary>
        public static bool IsInRange(this IPAddress address, IPAddress start, IPAddress end)
        {
            var value = ToUInt(address);
            return value >= ToUInt(start) && value <= ToUInt(end);
        }

        /// <summary>
        /// True when <paramref name="address"/> is equal to or above <paramref name="other"/>.
        /// </summary>
        public static bool IsIpAddressEqualOrHigher(this IPAddress address, IPAddress other)
        {
            return ToUInt(address) >= ToUInt(other);
        }

        private static uint ToUInt(IPAddress address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));

            var bytes = address.GetAddressBytes();
            if (bytes.Length != 4)
                throw new ArgumentException("Only IPv4 addresses are supported.", nameof(address));

            return ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
        }

        private static IPAddress FromUInt(uint value)
        {
            return new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}
