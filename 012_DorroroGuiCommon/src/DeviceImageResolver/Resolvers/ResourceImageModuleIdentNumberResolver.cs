/*
 * Matches a device by device ID, manufacturer ID and its first module's ident number, then yields
 * a fixed image object.
 */
using System.Linq;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;
using Velteza.Common.Extensions;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImageModuleIdentNumberResolver : ImageResolverBase
    {
        private object currentResource;
        private int vendorId;
        private uint[] moduleIdentNumbers;
        private int deviceId;
        public ResourceImageModuleIdentNumberResolver(object image, int deviceId, int vendorId, uint[] moduleIdentNumbers)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            this.moduleIdentNumbers = moduleIdentNumbers;
        }
        
        public override bool IsValid(IDevice device)
        {
            // Short-circuit order matters: the module count is checked before Modules[0] is read,
            // so a device with no modules yields false instead of indexing an empty list. The
            // first module's ident number is passed through ConvertHexToUInt, and the result must
            // equal one of the configured values.
            return (device.DeviceID == deviceId) && (device.ManufacturerID == vendorId) && (device.Modules.Count > 0) && 
                    moduleIdentNumbers.Contains(device.Modules[0].ModuleIdentNumber.ConvertHexToUInt());
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
