/*
 * Shortcuts that read, from a converter set, the lookup tables kept by the device and port
 * converters. The tables map TIA objects to the Dorroro objects built from them.
 */
using System.Collections.Generic;
using Dorroro.Core.TopologyImporters.TIA.Converters;
using Dorroro.Domain;
using Velteza.Common.ConverterPattern;
using Velteza.Tia.Openness.Interop.Domain.HW;

namespace Dorroro.Core.TopologyImporters.TIA.Extensions
{
    internal static class CustomConvertersExtensions
    {
        public static Dictionary<TiaDevice, Device> GetDeviceDictionary(this CustomConverters converters)
        {
            return converters.GetConverter<TiaToDorroroDeviceConverter>().DeviceDictionary;
        }

        public static Dictionary<TiaPort, Port> GetPortDictionary(this CustomConverters converters)
        {
            return converters.GetConverter<TiaToDorroroPortConverter>().PortDictionary;
        }
    }
}
