/*
 * Base of a chain of resolvers: Resolve answers with ResolveImage when this resolver's IsValid
 * accepts the device, and otherwise passes the device on to NextResolver.
 */
using Dorroro.Domain;
using Velteza.UI.Common.Extensions;

namespace Dorroro.Gui.Common.DeviceImageResolver.Domain
{
    public abstract class ImageResolverBase : IImageResolver
	{
        protected ImageResolverBase()
        {
        }

        public IImageResolver NextResolver { get; set; }

    	public IImageResolver RegisterNextResolver(IImageResolver nextResolver)
    	{
    		NextResolver = nextResolver;
    		// Returning the argument lets a chain be built in one expression, as
    		// a.RegisterNextResolver(b).RegisterNextResolver(c).
    		return nextResolver;
    	}

    	public object Resolve(IDevice device)
        {
            if (IsValid(device))
            {
                return ResolveImage(device);
            }
            else
            {
                return NextResolver.Resolve(device);
            }
        }

        public abstract bool IsValid(IDevice device);

        public abstract object ResolveImage(IDevice device);
    }
}
