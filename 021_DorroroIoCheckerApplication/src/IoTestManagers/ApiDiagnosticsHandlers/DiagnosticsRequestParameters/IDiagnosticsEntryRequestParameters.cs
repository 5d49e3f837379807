/*
 * Diagnostics request parameters that carry a scanner diagnostic entry, passed to handlers as
 * IApiDiagnosticsRequestParameters for ConvertToApiDiagnostics.
 */
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters
{
    public interface IDiagnosticsEntryRequestParameters : IApiDiagnosticsRequestParameters
    {
        IScannerDiagnosticEntry DiagnosticEntry { get; set; }
    }
}
