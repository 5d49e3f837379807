/*
 * Matches a device by device ID, manufacturer ID and order number, and for a match returns a fixed
 * image object.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;
using Velteza.Common.Extensions;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImageOrderIdResolver : ImageResolverBase
    {
        private object currentResource;
        private int vendorId;
        private string orderId;
        private int deviceId;
        public ResourceImageOrderIdResolver(object image, int deviceId, int vendorId, string orderId)
        {
            currentResource = image;
            this.deviceId = deviceId;
            this.vendorId = vendorId;
            this.orderId = orderId;
        }

        public override bool IsValid(IDevice device)
        {
            // The order-number check runs last, only after both IDs match. It compares the
            // configured order ID with the device's IMRecord.OrderID through CompareOrderNumbers,
            // whose last argument is false.
            return (device.DeviceID == deviceId) && (device.ManufacturerID == vendorId) &&
                        orderId.CompareOrderNumbers(device.IMRecord.OrderID, false);
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
