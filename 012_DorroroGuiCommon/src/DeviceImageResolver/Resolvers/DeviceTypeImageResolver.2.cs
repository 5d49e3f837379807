namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    using System;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;

    /// <summary>
    /// Resolves the image for an <see cref="IDevice"/> by comparing the given <see cref="IDevice"/> with a given device type.
    /// </summary>
    public class DeviceTypeImageResolver : ImageResolverBase
    {
        /// <summary>
        /// The current image.
        /// </summary>
        private object currentResource;

        /// <summary>
        /// The device type.
        /// </summary>
        private string deviceType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTypeImageResolver"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="deviceType">Type of the device.</param>
        public DeviceTypeImageResolver(object image, string deviceType)
        {
            this.currentResource = image;
            this.deviceType = deviceType;
        }

        /// <summary>
        /// Checks if the non null instance of <see cref="IDevice" /> is applicable for this <see cref="ImageResolverBase" />.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if applicable else false.</returns>
        public override bool IsValid(IDevice device)
        {
            // A device with a null DeviceType does not match. These resolvers sit near the head of the chain
            // and see nearly every device. Case is ignored under invariant culture.
            return device.DeviceType != null && device.DeviceType.Equals(this.deviceType, StringComparison.InvariantCultureIgnoreCase);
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
            // The image is returned unchanged for any accepted device, whatever its vendor or
            // device ID.
            return this.currentResource;
        }
    }
}
