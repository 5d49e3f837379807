/*
 * Defines a device module as this domain keeps it, extending the scanner's module. It holds
 * identification (API, index, ident number, names, order and serial numbers) and slot placement
 * sets. It also holds IO lengths, channels, submodules and configuration records, the GSDML
 * modules it may be matched with, diagnostics, port configurations, and a set of availability
 * flags. Clone returns a copy for independent editing, though submodules are copied only partly.
 * Change notification comes through INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Velteza.Common;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain
{
    using Gsdml;

    public interface IModule : INotifyPropertyChanged, IScannerModule
    {
        #region -- Properties --

        uint Api { get; set; }

        int ModuleIndex { get; set; }

        string ModuleIdentNumber { get; set; }

        string ModuleName { get; set; }

        /// <summary>
        /// ModuleNameString is read-only, so the implementation derives it rather than storing a
        /// value set by callers.
        /// </summary>
        string ModuleNameString { get; }

        string ID { get; set; }

        string ModuleDesc { get; set; }
        
        string ModuleImage { get; set; }
        
        /// <summary>
        /// PhysicalSlots, PhysicalSubSlots, AllowedInSlots and FixedInSlots are HashSets. Each slot
        /// number appears at most once per set, and adding a duplicate leaves the set unchanged.
        /// </summary>
        HashSet<int> PhysicalSlots { get; set; }
        
        /// <summary>
        /// MaxApplicationInputLength and MaxApplicationOutputLength are ushort values, so each
        /// ranges from 0 to 65535.
        /// </summary>
        ushort MaxApplicationInputLength { get; set; }
        
        ushort MaxApplicationOutputLength { get; set; }

        bool ApplicationLengthIncludesIOxS { get; set; }

        bool SerializeParameters { get; set; }

        HashSet<int> PhysicalSubSlots { get; set; }
        
        uint NumberOfSubmodules { get; set; }
        
        HashSet<int> AllowedInSlots { get; set; }
        
        HashSet<int> FixedInSlots { get; set; }
        
        string OrderNumber { get; set; }
        
        string SerialNumber { get; set; }
        
        List<Channel> Channels { get; set; }

        ModuleConfigurationRecords ConfigurationRecords { get; set; }
        
        IoData IoDataInfo { get; set; }
        
        IMData IMRecord { get; set; }
        
        List<Submodule> Submodules { get; set; }

        /// <summary>
        /// The interface does not tie SelectedVirtualSubmoduleItem to the VirtualSubmoduleItems
        /// list. Whether the selection must be one of its entries is left to the implementation.
        /// </summary>
        VirtualSubmoduleItems SelectedVirtualSubmoduleItem { get; set; }
        
        List<VirtualSubmoduleItems> VirtualSubmoduleItems { get; set; }

        /// <summary>
        /// Sets the module identification.
        /// </summary>
        /// <value>The module identification.</value>
        IList<IGsdmlModule> UseableModules { get; set; }

        /// <summary>
        /// This property pairs with UseableModules. Nothing at the interface level requires the
        /// selected module to be one of that list.
        /// </summary>
        IGsdmlModule SelectedUseableModule { get; set; }
        
        SerializableCollection<DiagnosticEntry> DiagnosticEntries { get; set; }                    

        SerializableCollection<PortConfiguration> PortConfigurations { get; set; }

        ModuleCategory Category { get; set; }

        bool IsInterfaceModule { get; set; }

        bool IsGSDMLAvailable { get; set; }

        bool HasWhiteBaseUnit { get; set; }

        bool IsImRecordAvailable { get; set; }

        bool IsImRecordSupported { get; set; }

        bool IsPortConfigurationAvailable { get; set; }

        bool IsPortConfigurationReadable { get; set; }

        bool IsModuleTypeSelected { get; set; }

        bool IsEmpty { get; set; }
        
        /// <summary>
        /// HasImRecord is read-only and derived by the implementation. IsImRecordAvailable and
        /// IsImRecordSupported, by contrast, are set by callers.
        /// </summary>
        bool HasImRecord { get; }

        bool IsFailSafe { get; set; }

        int ModuleOffset { get; set; }

        bool IsFAddressConsistent { get; set; }

        /// <summary>
        /// Returns complete module including channels and configuration records.
        /// But submodules won't be cloned completely to avoid a timeout 
        /// exception when cloning winac module which has a lot of submodules
        /// Submodule will only contain its main data
        /// </summary>
        /// <returns>IModule</returns>
        IModule Clone();

        #endregion
    }
}
