/*
 * Diagnostics request parameters that carry an alarm log entry for conversion by an
 * IApiDiagnosticsHandler.
 */
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters
{
    public interface IAlarmDiagnosticsRequestParameters : IApiDiagnosticsRequestParameters
    {
        IAlarmLogEntry AlarmLogEntry { get; set; }
    }
}
