namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    using System.Linq;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;
    using Dorroro.Gsdml.Extensions;

    /// <summary>
    /// Resolves the image for an <see cref="IDevice"/> by using its module IdentNumber.
    /// </summary>
    public class ResourceImageModuleIdentNumberResolver : ImageResolverBase
    {
        /// <summary>
        /// The current image.
        /// </summary>
        private object currentResource;

        /// <summary>
        /// The vendor ID.
        /// </summary>
        private int vendorId;

        /// <summary>
        /// The module Ident-Numbers.
        /// </summary>
        private uint[] moduleIdentNumbers;

        /// <summary>
        /// The device ID.
        /// </summary>
        private int deviceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceImageModuleIdentNumberResolver"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="moduleIdentNumbers">The Ident-Number of the module.</param>
        public ResourceImageModuleIdentNumberResolver(object image, int deviceId, int vendorId, uint[] moduleIdentNumbers)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            // The array is stored by reference, not copied, so later changes to the caller's array
            // change what IsValid accepts. It must not be null.
            this.moduleIdentNumbers = moduleIdentNumbers;
        }

        /// <summary>
        /// Checks if the non null instance of <see cref="IDevice" /> is applicable for this <see cref="ImageResolverBase" />.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if applicable else false.</returns>
        public override bool IsValid(IDevice device)
        {
            // The && order matters. Modules is read only after device and vendor IDs match, and
            // Modules[0] only when at least one module exists. Only the first module's parsed
            // ident number is compared, so a device with no modules never matches.
            return device.DeviceID == this.deviceId && device.ManufacturerID == this.vendorId && device.Modules.Count > 0 && this.moduleIdentNumbers.Contains(PublicExtensions.ParseModuleIdentNumber(device.Modules[0].ModuleIdentNumber));
        }

        /// <summary>
        /// Resolves the image for the given <see cref="IDevice" />. The converter chain gets executed until a valid image was found.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        /// The found image.
        /// </returns>
        public override object ResolveImage(IDevice device)
        {
            // The image is fixed at construction and does not depend on the device. It may be null
            // if its resource key was missing.
            return this.currentResource;
        }
    }
}
