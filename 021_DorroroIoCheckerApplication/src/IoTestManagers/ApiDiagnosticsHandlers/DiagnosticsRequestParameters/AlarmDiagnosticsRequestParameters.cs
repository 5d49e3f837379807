namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters
{
    /// <summary>
    /// An alarm or controller log entry of the IO test.
    /// </summary>
    public class AlarmDiagnosticsRequestParameters : IAlarmDiagnosticsRequestParameters
    {
        public IAlarmLogEntry AlarmLogEntry { get; set; }
    }
}
