/*
 * Creates a Port from an AML port element, taking its Label as PortID and its PositionNumber as
 * subslot. It records the port in PortDictionary keyed by that element.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Collections.Generic;

    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.Common.ConverterPattern;
    internal class PortConverter : AmlBaseCustomConverter<InternalElementType, Port>
    {
        /// <summary>
        /// Looks up the Port built for each AML port element. Converting the same element a second
        /// time makes Add throw.
        /// </summary>
        public readonly Dictionary<InternalElementType, Port> PortDictionary; 
        public PortConverter(CustomConverters converters)
            : base(converters)
        {
            PortDictionary = new Dictionary<InternalElementType, Port>();
        }

        protected override string Message
        {
            get { return "Converting Port"; }
        }

        protected override Port ConvertAmlType(InternalElementType amlPort, Action<string> setMessage, Action cancelConversion)
        {
            // A missing PositionNumber gives subslot 0, and a missing Label gives an empty PortID.
            var port = new Port
                {
                    PortID = amlPort.GetAttributeOrDefault("Label", string.Empty),
                    SubslotNumber = amlPort.GetAttributeOrDefault("PositionNumber", default(uint))
                };

            PortDictionary.Add(amlPort, port);
            
            return port;
        }
    }
}
