namespace Velteza.Network.Profinet.Managers
{
    using Velteza.Network.Profinet.Domain.Parameters;

    /// <summary>
    /// Sends PROFINET requests on the selected packet device.
    /// </summary>
    public interface IProfinetManager
    {
        void ProcessRequest(IRequestParameters parameters);

        /// <summary>
        /// The channel, capture and utilities the requests go through.
        /// </summary>
        ProfinetSetup Setup { get; }
    }
}
