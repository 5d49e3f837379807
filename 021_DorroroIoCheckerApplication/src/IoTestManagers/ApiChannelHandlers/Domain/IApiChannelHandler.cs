using Dorroro.Domain;
using Dorroro.Domain.IoTestApi;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain
{
    /// <summary>
    /// Implementations of this interface handle how the value that was sent from IOTest api gets put into the effective "ChannelValue"
    /// This is defined in the concrete API-Channel-Handler
    /// </summary>
    public interface IApiChannelHandler
    {
        /// <summary>
        /// Puts the text value into the effective channel value and reports the outcome as a
        /// Result.
        /// </summary>
        Result SetChannelValue(IApiChannelData data);

        /// <summary>
        /// Builds the API channel from the same data and can fail.
        /// </summary>
        Result<IoTestApiChannel> ConvertToIoTestChannel(IApiChannelData data);
    }
}
