using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters
{
    /// <summary>
    /// A diagnostic entry the device reported.
    /// </summary>
    public class DiagnosticsEntryRequestParameters : IDiagnosticsEntryRequestParameters
    {
        public IScannerDiagnosticEntry DiagnosticEntry { get; set; }
    }
}
