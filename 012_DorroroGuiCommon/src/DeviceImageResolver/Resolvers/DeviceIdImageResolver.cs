/*
 * Matches a device by its numeric DeviceID and then returns the image object given to the
 * constructor; ResolveImage does not recheck the device and returns that same object for any
 * argument.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class DeviceIdImageResolver : ImageResolverBase
    {
        private object currentResource;
        private int deviceId;

        public DeviceIdImageResolver(object image, int deviceId)
        {
            currentResource = image;
            this.deviceId = deviceId;
        }

        public override bool IsValid(IDevice device)
        {
            return device.DeviceID == deviceId;
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
