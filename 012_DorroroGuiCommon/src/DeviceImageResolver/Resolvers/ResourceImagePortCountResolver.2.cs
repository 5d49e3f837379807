namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    using System.Linq;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;

    /// <summary>
    /// Resolves the image for an <see cref="IDevice"/> by comparing the given <see cref="IDevice"/>
    /// port count with a given vendor id, device id and port count.
    /// </summary>
    public class ResourceImagePortCountResolver : ImageResolverBase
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
        /// The port count.
        /// </summary>
        private int portCount;

        /// <summary>
        /// The device ID.
        /// </summary>
        private int deviceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceImagePortCountResolver"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="portCount">The port count.</param>
        public ResourceImagePortCountResolver(object image, int deviceId, int vendorId, int portCount)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            // An exact count is required, with no range; a resolver for 4 ports rejects a device
            // with 5.
            this.portCount = portCount;
        }

        /// <summary>
        /// Checks if the non null instance of <see cref="IDevice" /> is applicable for this <see cref="ImageResolverBase" />.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if applicable else false.</returns>
        public override bool IsValid(IDevice device)
        {
            // The port list is counted only after device and vendor IDs match. Count() may
            // enumerate the whole list when it is not a collection, and PortList must not be null
            // at that point.
            return device.DeviceID == this.deviceId && device.ManufacturerID == this.vendorId && this.portCount == device.PortList.Count();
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
            // The image is returned as stored for every accepted device, null included when its
            // resource key was missing.
            return this.currentResource;
        }
    }
}
