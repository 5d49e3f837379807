namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    using System;
    using System.Collections.Generic;
    using Dorroro.Domain;
    using Velteza.Common.ConverterPattern;
    using Velteza.Tia.Openness.Interop.Domain.HW;

    /// <summary>
    /// Converts a TIA port and records the pair, so that the connections find their ports.
    /// </summary>
    internal class TiaToDorroroPortConverter : CustomConverter<TiaPort, Port>
    {
        public TiaToDorroroPortConverter()
        {
            PortDictionary = new Dictionary<TiaPort, Port>();
        }

        public Dictionary<TiaPort, Port> PortDictionary { get; }

        public override Port Convert(TiaPort tiaPort, Action<string> setMessage = null, Action cancelConversion = null)
        {
            var port = new Port
            {
                PortID = tiaPort.Label ?? string.Empty,
                SubslotNumber = (uint)tiaPort.PositionNumber
            };

            PortDictionary.Add(tiaPort, port);
            return port;
        }
    }
}
