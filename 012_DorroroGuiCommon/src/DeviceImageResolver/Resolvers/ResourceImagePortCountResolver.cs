/*
 * Matches a device whose device ID, manufacturer ID and number of ports all equal the configured
 * values, then yields a fixed image object.
 */
using System.Linq;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImagePortCountResolver : ImageResolverBase
    {
        private object currentResource;
        private int vendorId;
        private int portCount;
        private int deviceId;
        public ResourceImagePortCountResolver(object image, int deviceId, int vendorId, int portCount)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId; 
            this.portCount = portCount;
        }

        public override bool IsValid(IDevice device)
        {
            // Count() enumerates PortList and the count must match exactly: with portCount 4, a
            // device with 4 ports matches and one with 5 does not.
            return device.DeviceID == deviceId && device.ManufacturerID == vendorId && portCount == device.PortList.Count();
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
