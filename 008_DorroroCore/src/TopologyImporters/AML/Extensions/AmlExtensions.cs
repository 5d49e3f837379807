namespace Dorroro.Core.TopologyImporters.AML.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Converters;
    using Dorroro.Core.TopologyImporters.AML.Domain;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.CAx.Service.Utils;
    using Velteza.Common.ConverterPattern;

    /// <summary>
    /// AML rules of the topology import: order numbers, drive and bus adapter items, link kinds, and
    /// the results the converters of one set collect.
    /// </summary>
    internal static class AmlExtensions
    {
        private const string OrderNumberPrefix = "OrderNumber:";

        /// <summary>
        /// The order number of a type identifier "OrderNumber:6ES7 ...-0AB0/V2.0" (the part before
        /// the version); empty for other identifiers (for instance GSD ones).
        /// </summary>
        public static string ExtractMlfbFromTypeIdentifier(this string typeIdentifier)
        {
            if (typeIdentifier == null || !typeIdentifier.StartsWith(OrderNumberPrefix, StringComparison.Ordinal))
                return string.Empty;

            var mlfb = typeIdentifier.Substring(OrderNumberPrefix.Length);
            var versionSeparator = mlfb.IndexOf('/');
            return (versionSeparator < 0 ? mlfb : mlfb.Substring(0, versionSeparator)).Trim();
        }

        /// <summary>
        /// Leaves out modules that hold a DRIVE-CLiQ interface: those connect drive components, not
        /// PROFINET devices.
        /// </summary>
        public static IEnumerable<InternalElementType> FilterModulesWithDriveCliqueInterfaces(this IEnumerable<InternalElementType> modules)
        {
            return modules.Where(m => !m.GetAllDescendantsOfRole(AmlRoles.CommunicationInterface).Any(IsDriveCliqInterface));
        }

        /// <summary>
        /// Gives an interface without ports of its own the ports that sit on a bus adapter of the
        /// device (ports below <paramref name="rootDeviceItem"/> outside every interface). Such an
        /// interface is returned as a copy holding those ports; the others are returned as they are.
        /// </summary>
        public static IEnumerable<InternalElementType> ResolveBusAdapters(this IEnumerable<InternalElementType> interfaces, InternalElementType rootDeviceItem)
        {
            var interfacePorts = new HashSet<InternalElementType>(rootDeviceItem
                .GetAllDescendantsOfRole(AmlRoles.CommunicationInterface)
                .SelectMany(i => i.GetAllDescendantsOfRole(AmlRoles.CommunicationPort)));
            var busAdapterPorts = rootDeviceItem.GetAllDescendantsOfRole(AmlRoles.CommunicationPort)
                .Where(p => !interfacePorts.Contains(p)).ToList();

            foreach (var amlInterface in interfaces)
            {
                if (busAdapterPorts.Count == 0 || amlInterface.GetAllDescendantsOfRole(AmlRoles.CommunicationPort).Any())
                {
                    yield return amlInterface;
                    continue;
                }

                var resolved = new InternalElementType { ID = amlInterface.ID, Name = amlInterface.Name, Parent = amlInterface.Parent };
                resolved.Attribute.AddRange(amlInterface.Attribute);
                resolved.RoleClassPaths.AddRange(amlInterface.RoleClassPaths);
                resolved.ExternalInterface.AddRange(amlInterface.ExternalInterface);
                resolved.InternalElement.AddRange(amlInterface.InternalElement);
                resolved.InternalElement.AddRange(busAdapterPorts);
                yield return resolved;
            }
        }

        /// <summary>
        /// A cable between two ports.
        /// </summary>
        public static bool IsConnectionLink(this SystemUnitClassTypeInternalLink link)
        {
            return link.PartnerSideA?.Owner != null && link.PartnerSideB?.Owner != null
                && link.PartnerSideA.Owner.HasRole(AmlRoles.CommunicationPort)
                && link.PartnerSideB.Owner.HasRole(AmlRoles.CommunicationPort);
        }

        /// <summary>
        /// A link from a channel (side A) to a tag of a tag table (side B).
        /// </summary>
        public static bool IsTagLink(this SystemUnitClassTypeInternalLink link)
        {
            return link.PartnerSideA != null && link.PartnerSideB != null
                && link.PartnerSideA.GetRole() == AmlRoles.Channel
                && link.PartnerSideB.GetRole() == AmlRoles.Tag;
        }

        /// <summary>
        /// The channels collected by the module converter of the set.
        /// </summary>
        public static List<ChannelBag> GetChannelBags(this CustomConverters converters)
        {
            return converters.GetConverter<ModuleConverter>().ChannelBags;
        }

        /// <summary>
        /// The devices converted by the device converter of the set, by their element.
        /// </summary>
        public static Dictionary<InternalElementType, Device> GetDeviceDictionary(this CustomConverters converters)
        {
            return converters.GetConverter<DeviceConverter>().DeviceDictionary;
        }

        /// <summary>
        /// The ports converted by the port converter of the set, by their element.
        /// </summary>
        public static Dictionary<InternalElementType, Port> GetPortDictionary(this CustomConverters converters)
        {
            return converters.GetConverter<PortConverter>().PortDictionary;
        }

        private static bool IsDriveCliqInterface(InternalElementType amlInterface)
        {
            return new[] { amlInterface.Name, amlInterface.GetAttributeOrDefault("TypeName", string.Empty) }
                .Any(n => n != null && n.IndexOf("DRIVE-CLiQ", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string GetRole(this InterfaceClassType amlInterface)
        {
            var path = amlInterface.RefBaseClassPath ?? string.Empty;
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
