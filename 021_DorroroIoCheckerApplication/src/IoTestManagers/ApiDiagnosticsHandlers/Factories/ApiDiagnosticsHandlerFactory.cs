using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Handlers;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Factories
{
    public class ApiDiagnosticsHandlerFactory
    {
        /// <summary>
        /// Returns the first handler of the chain: alarm log entries, then diagnostic entries.
        /// </summary>
        public IApiDiagnosticsHandler Create()
        {
            var alarmHandler = new AlarmDiagnosticsHandler();
            alarmHandler.RegisterNextHandler(new DiagnosticsEntryHandler());
            return alarmHandler;
        }
    }
}
