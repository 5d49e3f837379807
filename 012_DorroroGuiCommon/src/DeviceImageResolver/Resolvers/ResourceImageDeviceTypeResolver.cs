/*
 * Matches a device only when its DeviceID, ManufacturerID and DeviceType all agree with the
 * constructor values, the type compared case-insensitively. It then returns the stored image,
 * whatever device ResolveImage is given.
 */
using System;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImageDeviceTypeResolver : ImageResolverBase
    {
        private object currentResource;
        private int vendorId;
        private string deviceType;
        private int deviceId;

        public ResourceImageDeviceTypeResolver(object image, int deviceId, int vendorId, string deviceType)
        {
            currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            this.deviceType = deviceType;
        }

        public override bool IsValid(IDevice device)
        {
            // Equals is called on the stored type, so a device whose DeviceType is null simply
            // fails the match.
            return device.DeviceID == deviceId && device.ManufacturerID == vendorId && deviceType.Equals(device.DeviceType, StringComparison.InvariantCultureIgnoreCase);
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
