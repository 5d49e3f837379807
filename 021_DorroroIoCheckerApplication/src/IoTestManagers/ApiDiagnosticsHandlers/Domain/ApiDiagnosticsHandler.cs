using Dorroro.Domain.IoTestApi;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain
{
    /// <summary>
    /// A link of the diagnostics handler chain: converts the entries it takes, passes the others on.
    /// </summary>
    public abstract class ApiDiagnosticsHandler : IApiDiagnosticsHandler
    {
        /// <summary>
        /// PROFINET channel number of a diagnosis that concerns the whole submodule.
        /// </summary>
        private const int WholeSubmoduleChannelNumber = 0x8000;

        public IApiDiagnosticsHandler NextHandler { get; private set; }

        /// <summary>
        /// Returns the added handler, not this one, so calls can be chained to extend the list.
        /// </summary>
        public IApiDiagnosticsHandler RegisterNextHandler(IApiDiagnosticsHandler nextApiHandler)
        {
            this.NextHandler = nextApiHandler;
            return nextApiHandler;
        }

        public Result<IoTestApiDiagnostics> ConvertToApiDiagnostics(IApiDiagnosticsRequestParameters data)
        {
            if (this.IsValid(data))
            {
                return this.Handle(data);
            }

            return this.NextHandler != null
                ? this.NextHandler.ConvertToApiDiagnostics(data)
                : Result.Fail<IoTestApiDiagnostics>("No handler converts this kind of diagnostics entry.");
        }

        /// <summary>
        /// The API's channel id 0 stands for the whole port or submodule.
        /// </summary>
        protected static ushort ToChannelId(int channelNumber)
        {
            return channelNumber == WholeSubmoduleChannelNumber ? (ushort)0 : (ushort)channelNumber;
        }

        protected abstract bool IsValid(IApiDiagnosticsRequestParameters data);

        protected abstract Result<IoTestApiDiagnostics> Handle(IApiDiagnosticsRequestParameters data);
    }
}
