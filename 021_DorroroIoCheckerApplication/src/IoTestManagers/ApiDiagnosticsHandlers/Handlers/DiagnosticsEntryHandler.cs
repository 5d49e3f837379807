using Dorroro.Domain.IoTestApi;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Velteza.Common.Base;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Handlers
{
    /// <summary>
    /// Converts the diagnostic entries the device reported: error text, help text and error type.
    /// </summary>
    public class DiagnosticsEntryHandler : ApiDiagnosticsHandler
    {
        protected override bool IsValid(IApiDiagnosticsRequestParameters data)
        {
            // Refuses other parameter types and requests with no entry, so Handle then casts
            // without a check.
            return (data as IDiagnosticsEntryRequestParameters)?.DiagnosticEntry != null;
        }

        protected override Result<IoTestApiDiagnostics> Handle(IApiDiagnosticsRequestParameters data)
        {
            IScannerDiagnosticEntry entry = ((IDiagnosticsEntryRequestParameters)data).DiagnosticEntry;
            // Help text goes into Details, which alarm entries leave unset. IsAlarm false marks an
            // entry the device reported. Code is the error type's name.
            return Result.Ok(new IoTestApiDiagnostics
            {
                ChannelId = ToChannelId(entry.ChannelNumber),
                Slot = entry.SlotNumber,
                Description = entry.ErrorText,
                Details = entry.HelpText,
                TimeStamp = entry.TimeStamp,
                Code = entry.ErrorType.ToString(),
                IsAlarm = false
            });
        }
    }
}
