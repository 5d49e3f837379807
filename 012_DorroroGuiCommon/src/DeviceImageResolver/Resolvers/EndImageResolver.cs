/*
 * Accepts every device and resolves it to null, so when consulted after other resolvers it gives
 * null for any device none of them matched.
 */
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Resolvers
{
    public class EndImageResolver : ImageResolverBase
    {
        public override bool IsValid(IDevice device)
        {
            return true;
        }

        public override object ResolveImage(IDevice device)
        {
            return null;
        }
    }
}
