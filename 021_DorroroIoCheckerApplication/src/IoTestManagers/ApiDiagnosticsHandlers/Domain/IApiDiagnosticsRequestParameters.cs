namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain
{
    /// <summary>
    /// An entry to convert to the IO-test API's diagnostics; each handler of the chain takes one kind.
    /// </summary>
    public interface IApiDiagnosticsRequestParameters
    {
    }
}
