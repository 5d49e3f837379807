/*
 * Uses the image carried by the device itself when a bitmap for it is available, and loads that
 * image again through ImageLoader on each resolve.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class UseDeviceImageResolver : ImageResolverBase
    {
        private readonly bool ignoreUseDeviceImage;

        public UseDeviceImageResolver(bool ignoreUseDeviceImage)
        {
            this.ignoreUseDeviceImage = ignoreUseDeviceImage;
        }

        public override bool IsValid(IDevice device)
        {
            // When ignoreUseDeviceImage is true, the device's UseDeviceImage setting is skipped
            // and bitmap availability alone decides. Otherwise both the setting and availability
            // must hold.
            if(ignoreUseDeviceImage)
            {
                return ImageLoader.IsBitmapImageAvailable(device.DeviceImage);
            }

            return device.UseDeviceImage && ImageLoader.IsBitmapImageAvailable(device.DeviceImage);
        }

        public override object ResolveImage(IDevice device)
        {
            return ImageLoader.LoadBitmapImage(device.DeviceImage);
        }
    }
}
