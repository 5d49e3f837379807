/*
 * Matches devices whose DeviceType equals the configured type string, ignoring case under the
 * invariant culture. ResolveImage then returns the image supplied at construction, whatever device
 * it is given.
 */
using System;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class DeviceTypeImageResolver : ImageResolverBase
    {
        private object currentResource;
        private string deviceType; 

        public DeviceTypeImageResolver(object image, string deviceType)
        {
            currentResource = image;
            this.deviceType = deviceType;
        }

        public override bool IsValid(IDevice device)
        {
            // A device with a null DeviceType is rejected before Equals is reached.
            return (device.DeviceType != null) && device.DeviceType.Equals(deviceType, StringComparison.InvariantCultureIgnoreCase);
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
