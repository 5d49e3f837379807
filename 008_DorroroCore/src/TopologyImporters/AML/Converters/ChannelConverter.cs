namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;

    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.Common.ConverterPattern;

    /// <summary>
    /// Converts a channel interface into a Channel with its name and number; tag data is filled in
    /// later from the tag links.
    /// </summary>
    internal class ChannelConverter : AmlBaseCustomConverter<InterfaceClassType, Channel>
    {
        public ChannelConverter(CustomConverters converters)
            : base(converters)
        {
        }

        protected override string Message
        {
            get { return "Converting Channel"; }
        }

        protected override Channel ConvertAmlType(InterfaceClassType amlChannel, Action<string> setMessage, Action cancelConversion)
        {
            return new Channel
            {
                Name = amlChannel.Name,
                Number = amlChannel.GetAttributeOrDefault("Number", default(int))
            };
        }
    }
}
