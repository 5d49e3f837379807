/*
 * Builds the chain of type creators that maps GSDML domain interfaces to their concrete classes.
 * Create starts the chain with a creator for the device type, then links one generic creator per
 * interface-to-class pair through chained RegisterNextCreator calls, and returns the first
 * creator. Besides the domain types, the chain maps a string-to-string dictionary interface and an
 * external channel data item from the Velteza models. A new chain is built on every call, so no
 * state is shared between callers.
 */
namespace Dorroro.Core.Gsdml
{
    using System.Collections.Generic;
    using Velteza.Gsdml.Domain.Factories;
    using Velteza.Gsdml.Domain.Interfaces;
    using Dorroro.Domain.Gsdml;

    /// <summary>
    /// GSDML domain factory that ensures that all creators are in the chain of creators.
    /// </summary>
    public class GsdmlManagerFactory : IGsdmlDomainFactory
    {
        /// <inheritdoc />
        public IGsdmlTypeCreator Create()
        {
            // The device creator is the head of the chain, and it is the object that Create hands
            // back to callers.
            var creator = new GenericGsdmlTypeCreator<IGsdmlDevice, GsdmlDevice>();
            // Each RegisterNextCreator call is made on the value returned by the call before it,
            // so the creators are linked in the order they are listed. A new interface-to-class
            // pair is added by appending one more call to this chain.
            creator.RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlModule, GsdmlModule>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlSubmodule, GsdmlSubmodule>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlVirtualSubmoduleItems, VirtualSubmoduleItems>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlVirtualSubmoduleItem, VirtualSubmoduleItem>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlSubslotItem, SubslotItem>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlUseableSubmoduleItem, UseableSubmoduleItem>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlChannelError, ChannelError>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlManufacturerSpecificDiagnosis, ManufacturerSpecificDiagnosis>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlIoData, IoData>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlBitDataItem, BitDataItem>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlIsochroneMode, SubmoduleIsochroneMode>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlDataItem, DataItem>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlChannelData, ChannelData>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlChannelQuality, ChannelQuality>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlChannel, IoChannel>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlModuleParameter, ModuleParameter>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlModuleConfigurationRecords, ModuleConfigurationRecords>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlModuleConfigurationRecord, ConfigurationRecord>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IGsdmlModuleFConfigurationRecord, FConfigurationRecord>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<IDictionary<string, string>, Dictionary<string, string>>())
                .RegisterNextCreator(new GenericGsdmlTypeCreator<Velteza.Gsdml.Domain.Interfaces.IGsdmlExtChannelDataItem, Velteza.Gsdml.Domain.Models.GsdmlExtChannelDataItem>())
                ;

            // Returns the head of the chain rather than the last creator registered, so callers
            // start at the device creator.
            return creator;
        }
    }
}
