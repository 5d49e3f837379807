namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    using System;
    using System.Linq;
    using Dorroro.Core.TopologyImporters.TIA.Extensions;
    using Dorroro.Domain;
    using Dorroro.Domain.Utils;
    using Dorroro.Utilities.Extensions;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    using Velteza.Tia.Openness.Interop.Domain.HW;

    /// <summary>
    /// Converts a TIA PROFINET interface with its addresses and ports, in their position order.
    /// </summary>
    internal class TiaToDorroroInterfaceConverter : CustomConverter<TiaInterface, PnInterface>
    {
        private readonly CustomConverters converters;

        public TiaToDorroroInterfaceConverter(CustomConverters converters)
        {
            this.converters = converters;
        }

        public override PnInterface Convert(TiaInterface tiaInterface, Action<string> setMessage = null, Action cancelConversion = null)
        {
            var pnInterface = new PnInterface
            {
                XId = tiaInterface.Label ?? string.Empty,
                IpAddress = tiaInterface.IpAddress ?? string.Empty,
                NetworkMask = tiaInterface.SubnetMask ?? string.Empty,
                NameOfStation = DeviceNameConverter.GetNetworkDeviceNameWithoutValidation(tiaInterface.PnDeviceName ?? string.Empty),
                Role = tiaInterface.OperatingMode.ConvertToDeviceRole()
            };

            pnInterface.PortList = tiaInterface.Ports.OrderBy(p => p.PositionNumber)
                                               .Convert<TiaPort, Port>(converters, setMessage, cancelConversion)
                                               .Cast<IPort>().ToSerializableCollection();
            return pnInterface;
        }
    }
}
