/*
 * Turns a switch description into a Base64 SHA-1 fingerprint of its identifying fields and its
 * interface, port and queue tree. GetHash builds the text from the current field set, which
 * includes SinetplanVersion and ConfigurationName. GetHashFromV1 instead starts with a fixed
 * "01.00" prefix and leaves ConfigurationName out. AnpSwitchDescription uses GetHash for Equals
 * and GetHashCode and caches the result in its Hash property.
 */
namespace Sinetplan.Domain.SwitchDescriptions
{
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    public static class AnpSwitchDescriptionHash
    {
        public static string GetHash(IAnpSwitchDescription switchDescription)
        {
            return GetHash(ConvertToString(switchDescription));
        }

        public static string GetHashFromV1(IAnpSwitchDescription switchDescription)
        {
            return GetHash(ConvertToV1String(switchDescription));
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text with SHA-1 and Base64-encodes the 20-byte digest,
        /// which gives a 28-character string. Encoding.ASCII replaces each non-ASCII character with
        /// '?' before hashing.
        /// </summary>
        private static string GetHash(string toBeHashed)
        {
            string hash = null;

            using (HashAlgorithm hashAlgorithm = SHA1.Create())
            {
                hash = System.Convert.ToBase64String(hashAlgorithm.ComputeHash(Encoding.ASCII.GetBytes(toBeHashed)));
            }

            return hash;
        }


        /// <summary>
        /// Fields are appended back to back, with no separator, in a fixed order. Adding, removing
        /// or reordering an Append changes every hash, so any Hash already stored or compared would
        /// stop matching.
        /// </summary>
        private static string ConvertToString(IAnpSwitchDescription switchDescription)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(switchDescription.SinetplanVersion);
            builder.Append(switchDescription.Name);
            builder.Append(switchDescription.ConfigurationName);
            builder.Append(switchDescription.Type);
            builder.Append(switchDescription.Category);
            builder.Append(switchDescription.MainFamily);
            builder.Append(switchDescription.ProductFamily);
            // Non-string values such as Role and ForwardingMode enter the text through their
            // ToString form.
            builder.Append(switchDescription.Role);
            builder.Append(switchDescription.Vendor);
            builder.Append(switchDescription.VendorId);
            builder.Append(switchDescription.DeviceId);
            builder.Append(switchDescription.OrderNumber);
            builder.Append(switchDescription.HardwareVersion);
            builder.Append(switchDescription.SoftwareVersion);
            builder.Append(switchDescription.ForwardingMode);

            // Walks the tree depth first: each interface's fields, then each of its ports, then
            // each of that port's queues. The order of items in InterfaceList, PortList and
            // QueueList is therefore part of the hash.
            foreach (var intf in switchDescription.InterfaceList)
            {
                // Numbers use the invariant culture so the text does not depend on the machine's
                // settings; a Latency of 1.5 stays "1.5" rather than becoming "1,5".
                builder.Append(intf.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                builder.Append(intf.QueueMemoryStrategy);
                builder.Append(intf.QueueMemory.ToString(System.Globalization.CultureInfo.InvariantCulture));

                foreach (var port in intf.PortList)
                {
                    builder.Append(port.PortId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    builder.Append(port.PortType);
                    builder.Append(port.Latency.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    builder.Append(port.SupportedRates);
                    builder.Append(port.Scheduler);
                    builder.Append(port.IsBusAdapter);
                    builder.Append(port.SchedulerConfiguration);

                    foreach (var queue in port.QueueList)
                    {
                        builder.Append(queue.QueueId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        builder.Append(queue.Priorities);
                        builder.Append(queue.SchedulerPriority.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            // Round-trips the text through the system default encoding and UTF-8 before it reaches
            // the ASCII step in GetHash; text made only of ASCII characters comes back unchanged.
            byte[] bytes = Encoding.Default.GetBytes(builder.ToString());

            string stringToHash = Encoding.UTF8.GetString(bytes);

            return stringToHash;
        }

        /// <summary>
        /// Follows the same walk as ConvertToString, except that the literal "01.00" stands where
        /// SinetplanVersion would be and ConfigurationName is not appended. The rest of the order
        /// must stay identical to reproduce hashes computed this way.
        /// </summary>
        private static string ConvertToV1String(IAnpSwitchDescription switchDescription)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("01.00");
            builder.Append(switchDescription.Name);
            builder.Append(switchDescription.Type);
            builder.Append(switchDescription.Category);
            builder.Append(switchDescription.MainFamily);
            builder.Append(switchDescription.ProductFamily);
            builder.Append(switchDescription.Role);
            builder.Append(switchDescription.Vendor);
            builder.Append(switchDescription.VendorId);
            builder.Append(switchDescription.DeviceId);
            builder.Append(switchDescription.OrderNumber);
            builder.Append(switchDescription.HardwareVersion);
            builder.Append(switchDescription.SoftwareVersion);
            builder.Append(switchDescription.ForwardingMode);

            foreach (var intf in switchDescription.InterfaceList)
            {
                builder.Append(intf.Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                builder.Append(intf.QueueMemoryStrategy);
                builder.Append(intf.QueueMemory.ToString(System.Globalization.CultureInfo.InvariantCulture));

                foreach (var port in intf.PortList)
                {
                    builder.Append(port.PortId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    builder.Append(port.PortType);
                    builder.Append(port.Latency.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    builder.Append(port.SupportedRates);
                    builder.Append(port.Scheduler);
                    builder.Append(port.IsBusAdapter);
                    builder.Append(port.SchedulerConfiguration);

                    foreach (var queue in port.QueueList)
                    {
                        builder.Append(queue.QueueId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        builder.Append(queue.Priorities);
                        builder.Append(queue.SchedulerPriority.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            byte[] bytes = Encoding.Default.GetBytes(builder.ToString());

            string stringToHash = Encoding.UTF8.GetString(bytes);

            return stringToHash;
        }
    }
}
