using ModulesInterop;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain
{
    /// <summary>
    /// A channel of the IO test and the text value the API sent for it.
    /// </summary>
    public class ApiChannelData : IApiChannelData
    {
        public IChannelViewModel Channel { get; set; }

        public string ChannelValue { get; set; }
    }
}
