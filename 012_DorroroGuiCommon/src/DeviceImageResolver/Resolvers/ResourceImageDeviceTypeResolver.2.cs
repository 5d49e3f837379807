namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    using System;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;

    /// <summary>
    /// Resolves the image for an <see cref="IDevice"/> by comparing the given <see cref="IDevice"/> with a given vendor id, device id and device type.
    /// </summary>
    public class ResourceImageDeviceTypeResolver : ImageResolverBase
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
        /// The device type.
        /// </summary>
        private string deviceType;

        /// <summary>
        /// The device ID.
        /// </summary>
        private int deviceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceImageDeviceTypeResolver"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="deviceType">Type of the device.</param>
        public ResourceImageDeviceTypeResolver(object image, int deviceId, int vendorId, string deviceType)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            // deviceType must not be null, because IsValid calls Equals on it.
            this.deviceType = deviceType;
        }

        /// <summary>
        /// Checks if the non null instance of <see cref="IDevice" /> is applicable for this <see cref="ImageResolverBase" />.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if applicable else false.</returns>
        public override bool IsValid(IDevice device)
        {
            // Equals is called on the stored type, so a null DeviceType on the device just gives
            // false. The comparison ignores case using invariant culture, so "scalance x-400"
            // matches "SCALANCE X-400".
            return device.DeviceID == this.deviceId && device.ManufacturerID == this.vendorId && this.deviceType.Equals(device.DeviceType, StringComparison.InvariantCultureIgnoreCase);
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
