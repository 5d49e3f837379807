/*
 * Converts an AML module element into a Module, reading its name, type name, slot position, order
 * number and firmware. It then collects the Channel interfaces of every DeviceItem descendant.
 * Each channel is also recorded in ChannelBags with the ID of the item that holds it, and the
 * topology step later uses this to attach tag data.
 */
namespace Dorroro.Core.TopologyImporters.AML.Converters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dorroro.Core.TopologyImporters.AML.Domain;
    using Dorroro.Core.TopologyImporters.AML.Extensions;
    using Dorroro.Core.TopologyImporters.AML.Helpers;
    using Dorroro.Domain;

    using Velteza.CAx.Service.Domain.CAEX;
    using Velteza.CAx.Service.Extensions;
    using Velteza.CAx.Service.Utils;
    using Velteza.Common.ConverterPattern;
    using Velteza.Common.ConverterPattern.Extensions;
    internal class ModuleConverter : AmlBaseCustomConverter<InternalElementType, Module>
    {
        /// <summary>
        /// Grows with every conversion and is not cleared here, so it holds channels from all
        /// modules this instance has converted.
        /// </summary>
        public readonly List<ChannelBag> ChannelBags; 
        public ModuleConverter(CustomConverters converters)
            : base(converters)
        {
            ChannelBags = new List<ChannelBag>();
        }

        protected override string Message
        {
            get { return "Converting Module"; }
        }

        protected override Module ConvertAmlType(InternalElementType amlModule, Action<string> setMessage, Action cancelConversion)
        {
            var module = new Module
                {
                    ModuleName = amlModule.Name,
                    ModuleDesc = amlModule.GetAttributeOrDefault<string>("TypeName", string.Empty),
                    ModuleIndex = amlModule.GetAttributeOrDefault("PositionNumber", default(int)),
                    OrderNumber = amlModule.GetAttributeOrDefault<string>("TypeIdentifier", string.Empty).ExtractMlfbFromTypeIdentifier()
                };

            // The IM record reuses the extracted order number, so OrderID and OrderNumber always
            // match.
            module.IMRecord = new IMData()
                {
                    OrderID = module.OrderNumber,
                    SoftwareRevision = amlModule.GetAttributeOrDefault<string>("FirmwareVersion", string.Empty)
                };

            foreach (var deviceItem in amlModule.GetAllDescendantsOfRole(AmlRoles.DeviceItem, true))
            {
                var channels = deviceItem.GetExternalInterfacesOfRole(AmlRoles.Channel).Convert<InterfaceClassType, Channel>(Converters, setMessage, cancelConversion).ToList();
                module.Channels.AddRange(channels);
                // The holding item's ID is stored with each channel. ResolveTags matches it,
                // together with the channel name, against a tag link's side A.
                ChannelBags.AddRange(channels.Select(c => new ChannelBag(deviceItem.ID, c)));
            }

            return module;
        }
    }
}
