using Dorroro.Domain;

namespace Dorroro.Gui.Common.DeviceImageResolver.Domain
{
    /// <summary>
    /// Facade für das auflösen von Device-ImageSources.
    /// </summary>
    public interface IImageResolver
    {
        object Resolve(IDevice device);
        /// <summary>
        /// The returned resolver lets further registrations be chained in one expression.
        /// </summary>
        IImageResolver RegisterNextResolver(IImageResolver nextResolver);
    }
}
