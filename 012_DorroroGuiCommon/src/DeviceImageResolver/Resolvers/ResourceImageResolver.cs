/*
 * Broadest ID match: any device whose device ID and manufacturer ID equal the configured pair gets
 * a fixed image, whatever its modules, ports or order number.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImageResolver : ImageResolverBase
    {
        private object currentResource;
        private int vendorId;
        private int deviceId;
        public ResourceImageResolver(object image, int deviceId, int vendorId)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId; 
        }

        public override bool IsValid(IDevice device)
        {
            return device.DeviceID == deviceId && device.ManufacturerID == vendorId;
        }

        public override object ResolveImage(IDevice device)
        {
            // The device argument is ignored, and the object given to the constructor is returned
            // on every call.
            return currentResource;
        }
    }
}
