using System.Globalization;
using Dorroro.Domain;
using Dorroro.Domain.IoTestApi;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Handlers
{
    /// <summary>
    /// Analog channels: the value is a number in the channel's unit, "." as decimal separator. The
    /// channel clamps it to its bounds when it applies it.
    /// </summary>
    public class AnalogApiChannelHandler : ApiChannelHandler
    {
        /// <summary>
        /// Only analog channel contexts qualify. SetValue and Convert cast the context without a
        /// check, so they rely on a channel this accepts.
        /// </summary>
        protected override bool IsValid(IApiChannelData data)
        {
            return data.Channel.ChannelDataContext is IAnalogChannel;
        }

        protected override Result SetValue(IApiChannelData data)
        {
            var channel = (IAnalogChannel)data.Channel.ChannelDataContext;
            double value;
            // Invariant culture makes "1.5" read the same under any system locale. Float allows a
            // sign and an exponent such as "2e-3", but no thousands separators.
            if (!double.TryParse(data.ChannelValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return Result.Fail("The value \"" + data.ChannelValue + "\" is not an analog value.");
            }

            channel.DataValue = value;
            // The value is stored first and only takes effect at the channel with this call.
            channel.SetDataValue();
            return Result.Ok();
        }

        protected override IoTestApiChannel Convert(IApiChannelData data)
        {
            var channel = (IAnalogChannel)data.Channel.ChannelDataContext;
            // Value is written with invariant culture, so it parses back the same way in SetValue.
            return new IoTestApiChannel
            {
                ChannelId = (ushort)channel.AbsoluteChannelNumber,
                ChannelName = channel.ChannelSymbol,
                ChannelType = IoTestApiChannelTypes.Analog.ToString(),
                IoType = ToIoType(channel.IsOutput),
                Value = channel.DataValue.ToString(CultureInfo.InvariantCulture),
                UnitName = channel.UnitName
            };
        }
    }
}
