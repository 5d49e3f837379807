/*
 * Matches by order-number prefix alone, without checking device or manufacturer IDs, and yields a
 * fixed image object.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class ResourceImageStartsWithOrderIdResolver : ImageResolverBase
    {
        private object currentResource;
        private string orderIdStart;
        public ResourceImageStartsWithOrderIdResolver(object image, string orderIdStart)
        {
            this.currentResource = image;
            this.orderIdStart = orderIdStart;
        }

        public override bool IsValid(IDevice device)
        {
            // Tests the space-free form of the order ID. string.StartsWith(string) is
            // case-sensitive, so prefix "ABC" matches "ABC12" but not "abc12".
            return device.IMRecord.OrderIDWithoutSpaces.StartsWith(orderIdStart);
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
