/*
 * Narrows a list of IP protocols to those usable with a transmission type; the string overload
 * parses the name and defers to the enum overload.
 */
namespace Sinetplan.Domain.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class IpProtocolExtensions
    {
        public static List<IpProtocol> FilterByTransmissionType(this List<IpProtocol> protocols, string transmissionType)
        {
            TransmissionType enumTransmissionType;

            // The parse is case-sensitive, so "unicast" fails, while a numeric string such as "7"
            // parses and then reaches the default branch.
            if (!Enum.TryParse(transmissionType, out enumTransmissionType))
            {
                throw new ArgumentException(transmissionType, "transmissionType");
            }

            return protocols.FilterByTransmissionType(enumTransmissionType);
        }

        public static List<IpProtocol> FilterByTransmissionType(this List<IpProtocol> protocols, TransmissionType transmissionType)
        {
            switch (transmissionType)
            {
                case TransmissionType.UNICAST:
                    // Returns the same list instance, not a copy.
                    return protocols;
                case TransmissionType.MULTICAST:
                    return new List<IpProtocol>();
                case TransmissionType.BROADCAST:
                    // Keeps only protocols also in the Background set, with duplicates removed by
                    // Intersect.
                    return protocols.Intersect(FlowPriority.Background.GetIpProtocols()).ToList();
                default:
                    throw new ArgumentException("transmissionType");
            }
        }
    }
}
