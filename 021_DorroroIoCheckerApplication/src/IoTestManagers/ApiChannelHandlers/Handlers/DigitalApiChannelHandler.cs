using Dorroro.Domain;
using Dorroro.Domain.IoTestApi;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Handlers
{
    /// <summary>
    /// Digital channels: the value is "1" or "0" ("True" and "False" are taken too).
    /// </summary>
    public class DigitalApiChannelHandler : ApiChannelHandler
    {
        protected override bool IsValid(IApiChannelData data)
        {
            return data.Channel.ChannelDataContext is IDigitalChannel;
        }

        protected override Result SetValue(IApiChannelData data)
        {
            var channel = (IDigitalChannel)data.Channel.ChannelDataContext;
            // Null is read as empty text and so fails; surrounding spaces are ignored.
            var text = (data.ChannelValue ?? string.Empty).Trim();
            bool value;
            // Checked before bool.TryParse, which takes only "True" or "False" in any letter case,
            // so "2" or "yes" fail.
            if (text == "1" || text == "0")
            {
                value = text == "1";
            }
            else if (!bool.TryParse(text, out value))
            {
                return Result.Fail("The value \"" + data.ChannelValue + "\" is not a digital value (1 or 0).");
            }

            // Unlike analog channels, no separate apply call follows.
            channel.DataValue = value;
            return Result.Ok();
        }

        protected override IoTestApiChannel Convert(IApiChannelData data)
        {
            var channel = (IDigitalChannel)data.Channel.ChannelDataContext;
            // Reported as "1" or "0" whichever form was set; digital channels carry no unit.
            return new IoTestApiChannel
            {
                ChannelId = (ushort)channel.AbsoluteChannelNumber,
                ChannelName = channel.ChannelSymbol,
                ChannelType = IoTestApiChannelTypes.Digital.ToString(),
                IoType = ToIoType(channel.IsOutput),
                Value = channel.DataValue ? "1" : "0",
                UnitName = string.Empty
            };
        }
    }
}
