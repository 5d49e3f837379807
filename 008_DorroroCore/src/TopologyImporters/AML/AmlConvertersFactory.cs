using Dorroro.Core.TopologyImporters.AML.Converters;
using Velteza.Common.ConverterPattern;
using Velteza.Common.ConverterPattern.Interfaces;

namespace Dorroro.Core.TopologyImporters.AML
{
    /// <summary>
    /// Makes the set of converters from an AML project to a topology (devices without interfaces
    /// left out).
    /// </summary>
    public class AmlConvertersFactory : ICustomConvertersFactory
    {
        public CustomConverters Create()
        {
            var converters = new CustomConverters();
            converters.AddConverter(new TopologyConverter(converters));
            converters.AddConverter(new DeviceConverter(converters));
            converters.AddConverter(new ModuleConverter(converters));
            converters.AddConverter(new SubmoduleConverter(converters));
            converters.AddConverter(new InterfaceConverter(converters));
            converters.AddConverter(new PortConverter(converters));
            converters.AddConverter(new ChannelConverter(converters));
            converters.AddConverter(new ConnectionConverter(converters));
            return converters;
        }
    }
}
