/*
 * Matches any device whose role equals the configured DeviceRole, ignoring IDs entirely, and
 * yields a fixed image object.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class RoleImageResolver : ImageResolverBase
    {
        private object currentResource;
        private DeviceRole role;
        public RoleImageResolver(object image,DeviceRole role)
        {
            this.currentResource = image;
            this.role = role;
        }

        public override bool IsValid(IDevice device)
        {
            // A single equality test, so a device in any other role never matches.
            return device.Role == role;
        }

        public override object ResolveImage(IDevice device)
        {
            return currentResource;
        }
    }
}
