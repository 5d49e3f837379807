namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;

    using Velteza.Common.Extensions;
    using Velteza.Common.Interfaces;

    /// <summary>
    /// Resolves the image for an <see cref="IDevice"/> by comparing the given <see cref="IDevice"/>
    /// OrderID with a given vendor id, device id and bitsPerChannel.
    /// </summary>
    public class ResourceImageOrderIdResolver : ImageResolverBase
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
        /// The order ID.
        /// </summary>
        private string orderId;

        /// <summary>
        /// The device ID.
        /// </summary>
        private int deviceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceImageOrderIdResolver"/> class.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="vendorId">The vendor id.</param>
        /// <param name="orderId">The order id.</param>
        public ResourceImageOrderIdResolver(object image, int deviceId, int vendorId, string orderId)
        {
            this.currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            // orderId must not be null, since IsValid calls CompareOrderNumbers on it.
            this.orderId = orderId;
        }

        /// <summary>
        /// Checks if the non null instance of <see cref="IDevice" /> is applicable for this <see cref="ImageResolverBase" />.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if applicable else false.</returns>
        public override bool IsValid(IDevice device)
        {
            // IMRecord is dereferenced only after device and vendor IDs match, and then it must be
            // non-null. The comparison itself is delegated to CompareOrderNumbers with the stored
            // order number as receiver.
            return device.DeviceID == this.deviceId && device.ManufacturerID == this.vendorId && this.orderId.CompareOrderNumbers(device.IMRecord.OrderID, false);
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
