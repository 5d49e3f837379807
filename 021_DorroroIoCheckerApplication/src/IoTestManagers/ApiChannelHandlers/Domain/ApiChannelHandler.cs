using Dorroro.Domain.IoTestApi;
using ModulesInterop;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain
{
    /// <summary>
    /// A link of the channel handler chain: handles the channels of its kind, passes the others on.
    /// </summary>
    public abstract class ApiChannelHandler : IApiChannelHandler
    {
        public IApiChannelHandler NextHandler { get; private set; }

        /// <summary>
        /// Returns the added handler, not this one, so calls can be chained to extend the list.
        /// </summary>
        public IApiChannelHandler RegisterNextHandler(IApiChannelHandler nextHandler)
        {
            this.NextHandler = nextHandler;
            return nextHandler;
        }

        public Result SetChannelValue(IApiChannelData data)
        {
            if (this.IsValid(data))
            {
                return this.SetValue(data);
            }

            return this.NextHandler != null ? this.NextHandler.SetChannelValue(data) : Result.Fail(NoHandlerMessage(data));
        }

        public Result<IoTestApiChannel> ConvertToIoTestChannel(IApiChannelData data)
        {
            if (this.IsValid(data))
            {
                return Result.Ok(this.Convert(data));
            }

            return this.NextHandler != null ? this.NextHandler.ConvertToIoTestChannel(data) : Result.Fail<IoTestApiChannel>(NoHandlerMessage(data));
        }

        /// <summary>
        /// The API names a channel's direction as "In" or "Out".
        /// </summary>
        protected static string ToIoType(bool isOutput)
        {
            return (isOutput ? IoTestModuleInOut.Out : IoTestModuleInOut.In).ToString();
        }

        protected abstract bool IsValid(IApiChannelData data);

        protected abstract Result SetValue(IApiChannelData data);

        protected abstract IoTestApiChannel Convert(IApiChannelData data);

        private static string NoHandlerMessage(IApiChannelData data)
        {
            return "No handler takes channel " + data.Channel.AbsoluteChannelNumber + ".";
        }
    }
}
