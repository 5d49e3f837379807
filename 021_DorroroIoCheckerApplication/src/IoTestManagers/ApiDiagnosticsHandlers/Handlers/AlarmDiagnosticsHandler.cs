using Dorroro.Domain.IoTestApi;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Handlers
{
    /// <summary>
    /// Converts alarm and controller log entries; they are marked as alarms.
    /// </summary>
    public class AlarmDiagnosticsHandler : ApiDiagnosticsHandler
    {
        protected override bool IsValid(IApiDiagnosticsRequestParameters data)
        {
            // Other parameter types and requests without an entry are refused, so Handle can cast
            // without a check.
            return (data as IAlarmDiagnosticsRequestParameters)?.AlarmLogEntry != null;
        }

        protected override Result<IoTestApiDiagnostics> Handle(IApiDiagnosticsRequestParameters data)
        {
            IAlarmLogEntry entry = ((IAlarmDiagnosticsRequestParameters)data).AlarmLogEntry;
            // Slot is narrowed to ushort. IsAlarm true keeps these apart from device diagnostics,
            // and no Details are set.
            return Result.Ok(new IoTestApiDiagnostics
            {
                ChannelId = ToChannelId(entry.ChannelNumber),
                Slot = (ushort)entry.SlotNumber,
                Description = entry.Description,
                TimeStamp = entry.TimeStamp,
                Code = entry.Type.ToString(),
                IsAlarm = true
            });
        }
    }
}
