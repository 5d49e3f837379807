using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Handlers;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Factories
{
    public class ApiChannelHandlerFactory
    {
        /// <summary>
        /// Returns the first handler of the chain: digital channels, then analog channels.
        /// </summary>
        public IApiChannelHandler Create()
        {
            var digitalHandler = new DigitalApiChannelHandler();
            digitalHandler.RegisterNextHandler(new AnalogApiChannelHandler());
            return digitalHandler;
        }
    }
}
