/*
 * Builds the converter set used for TIA-to-Dorroro conversion. The project, device, interface and
 * connection converters receive the set itself, so they can reach the other converters in it. The
 * port and module converters are built without it.
 */
using Dorroro.Core.TopologyImporters.TIA.Converters;
using Velteza.Common.ConverterPattern;
using Velteza.Common.ConverterPattern.Interfaces;

namespace Dorroro.Core.TopologyImporters.TIA
{
    public class TiaToDorroroConvertersFactory : ICustomConvertersFactory
    {
        public CustomConverters Create()
        {
            var converters = new CustomConverters();
            converters.AddConverter(new TiaProjectToTopologyConverter(converters));
            converters.AddConverter(new TiaToDorroroDeviceConverter(converters));
            converters.AddConverter(new TiaToDorroroInterfaceConverter(converters));
            converters.AddConverter(new TiaToDorroroPortConverter());
            converters.AddConverter(new TiaToDorroroModuleConverter());
            converters.AddConverter(new TiaToDorroroConnectionConverter(converters));
            return converters;
        }
    }
}
