/*
 * Maps an AML submodule element to a Submodule holding its name, its PositionNumber as subslot,
 * and the channels converted from its external interfaces.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;

    internal class SubmoduleConverter : AmlBaseCustomConverter<InternalElementType, Submodule>
    {
        public SubmoduleConverter(CustomConverters converters)
            : base(converters)
        {
        }

        protected override string Message
        {
            get { return "Converting Submodule"; }
        }

        protected override Submodule ConvertAmlType(InternalElementType amlSubmodule, Action<string> setMessage, Action cancelConversion)
        {
            // Channels are picked by a RefBaseClassPath ending in "Channel", a plain suffix test.
            // Unlike ModuleConverter, no ChannelBag entries are recorded for them. A missing
            // PositionNumber gives 0.
            var submodule = new Submodule
            {
                Name = amlSubmodule.Name,
                SubslotNumber = amlSubmodule.GetAttributeOrDefault("PositionNumber", default(int)),
                Channels = amlSubmodule.ExternalInterface.Where(e => e.RefBaseClassPath.EndsWith("Channel")).Convert<InterfaceClassType, Channel>(Converters, setMessage, cancelConversion).ToList()
            };

            return submodule;
        }
    }
}
