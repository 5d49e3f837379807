namespace Dorroro.Common.Interfaces
{
    using Velteza.Common.Base;

    /// <summary>
    /// Callbacks come through the request object; with DcpSetRequestParameters, unset ones confirm
    /// automatically or do nothing.
    /// </summary>
    public interface IDcpSetNetworkParametersManager
    {
        /// <summary>
        /// Sets all network parameters simultaneously w/ the help of some functions.
        /// </summary>
        /// <param name="requestParameters">Function to set new network parameters.</param>
        /// <returns>Success of operation.</returns>
        Result SetNetworkParameters(IDcpSetRequestParameters requestParameters);
    }
}
