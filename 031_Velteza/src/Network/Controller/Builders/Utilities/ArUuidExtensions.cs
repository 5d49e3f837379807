using System;
using System.Globalization;
using Velteza.Network.Communication.PacketCommunication.Domain;

namespace Velteza.Network.Controller.Builders.Utilities
{
    /// <summary>
    /// AR UUIDs derived from a device MAC address, so one device always gets the same AR UUID.
    /// </summary>
    public static class ArUuidExtensions
    {
        private const string ArUuidPrefix = "dea00002-6c97-11d1-82";

        /// <summary>
        /// The MAC address (any of ':' or '-' separated) is the node part of the UUID.
        /// </summary>
        public static Uuid CreateArUuidFromMacAddress(this string macAddress)
        {
            return CreateRedundancyArUuidFromMacAddress(macAddress, 0);
        }

        /// <summary>
        /// The interface index of a redundant AR goes into the clock sequence byte.
        /// </summary>
        public static Uuid CreateRedundancyArUuidFromMacAddress(this string macAddress, int interfaceIndex)
        {
            var node = (macAddress ?? string.Empty).Replace(":", string.Empty).Replace("-", string.Empty).ToLowerInvariant();
            if (node.Length != 12)
                throw new ArgumentException("Not a MAC address: " + macAddress, nameof(macAddress));

            return new Uuid(ArUuidPrefix + ((byte)interfaceIndex).ToString("x2", CultureInfo.InvariantCulture) + "-" + node);
        }
    }
}
