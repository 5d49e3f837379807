/*
 * Uses the first module's own image when the device has a module and a bitmap for that image is
 * available.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public  class UseModuleImageResolver : ImageResolverBase
    {
        public override bool IsValid(IDevice device)
        {
            return  device.Modules.Count>0  && ImageLoader.IsBitmapImageAvailable(device.Modules[0].ModuleImage);
        }

        public override object ResolveImage(IDevice device)
        {
            // Reads Modules[0] without a count check, so it relies on the device having at least
            // one module, as IsValid requires.
            return ImageLoader.LoadBitmapImage(device.Modules[0].ModuleImage);
        }
    }
}
