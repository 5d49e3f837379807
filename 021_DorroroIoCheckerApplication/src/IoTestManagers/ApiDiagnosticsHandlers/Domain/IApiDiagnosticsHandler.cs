/*
 * Declares a diagnostics handler that converts request parameters into an IoTestApiDiagnostics
 * Result and takes a next handler through RegisterNextHandler.
 */
using Dorroro.Domain.IoTestApi;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain
{
    public interface IApiDiagnosticsHandler
    {
        Result<IoTestApiDiagnostics> ConvertToApiDiagnostics(IApiDiagnosticsRequestParameters data);

        IApiDiagnosticsHandler RegisterNextHandler(IApiDiagnosticsHandler nextApiHandler);
    }
}
