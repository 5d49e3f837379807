namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Dorroro.Domain.Base;
    using Dorroro.Domain.Gsdml;
    using Velteza.Gsdml.Domain;
    using Velteza.Gsdml.Domain.Interfaces;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Services.Xml;

    /// <summary>
    /// A module plugged in a slot of a device, with its submodules, channels, I&amp;M data and the
    /// GSDML modules it may be.
    /// </summary>
    [Serializable]
    public class Module : NotifyPropertyChanged, IModule
    {
        private string moduleName = string.Empty;
        private IMData imRecord;
        private bool isModuleTypeSelected;

        public Module()
        {
            this.ModuleIdentNumber = string.Empty;
            this.ID = string.Empty;
            this.ModuleDesc = string.Empty;
            this.ModuleImage = string.Empty;
            this.OrderNumber = string.Empty;
            this.SerialNumber = string.Empty;
            this.PhysicalSlots = new HashSet<int>();
            this.PhysicalSubSlots = new HashSet<int>();
            this.AllowedInSlots = new HashSet<int>();
            this.FixedInSlots = new HashSet<int>();
            this.Channels = new List<Channel>();
            this.IoDataInfo = new IoData();
            // The field is set directly, so building a module raises no change events.
            this.imRecord = new IMData();
            this.Submodules = new List<Submodule>();
            this.VirtualSubmoduleItems = new List<VirtualSubmoduleItems>();
            this.UseableModules = new List<IGsdmlModule>();
            this.DiagnosticEntries = new SerializableCollection<DiagnosticEntry>();
            this.PortConfigurations = new SerializableCollection<PortConfiguration>();
        }

        public uint Api { get; set; }

        /// <summary>
        /// The slot the module is plugged in.
        /// </summary>
        public int ModuleIndex { get; set; }

        /// <summary>
        /// The module ident number as hex text, for example "0x00000001".
        /// </summary>
        public string ModuleIdentNumber { get; set; }

        public string ModuleName
        {
            get { return this.moduleName; }
            // Null is stored as empty. ModuleNameString is derived from the name, so it is raised
            // too.
            set { this.moduleName = value ?? string.Empty; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.ModuleNameString)); }
        }

        /// <summary>
        /// The name, or the order number when the module has no name.
        /// </summary>
        [XmlIgnore]
        public string ModuleNameString => !string.IsNullOrEmpty(this.ModuleName) ? this.ModuleName : this.OrderNumber;

        public string ID { get; set; }

        public string ModuleDesc { get; set; }

        public string ModuleImage { get; set; }

        public HashSet<int> PhysicalSlots { get; set; }

        public ushort MaxApplicationInputLength { get; set; }

        public ushort MaxApplicationOutputLength { get; set; }

        public bool ApplicationLengthIncludesIOxS { get; set; }

        /// <summary>
        /// Whether the module's parameters are written with it.
        /// </summary>
        public bool SerializeParameters { get; set; }

        public HashSet<int> PhysicalSubSlots { get; set; }

        public uint NumberOfSubmodules { get; set; }

        public HashSet<int> AllowedInSlots { get; set; }

        public HashSet<int> FixedInSlots { get; set; }

        public string OrderNumber { get; set; }

        public string SerialNumber { get; set; }

        public List<Channel> Channels { get; set; }

        public ModuleConfigurationRecords ConfigurationRecords { get; set; }

        /// <summary>
        /// The IO data of the IO check; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public IoData IoDataInfo { get; set; }

        public IMData IMRecord
        {
            get { return this.imRecord; }
            // HasImRecord depends on this record, so bindings to it must hear of the change as
            // well.
            set { this.imRecord = value; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.HasImRecord)); }
        }

        public List<Submodule> Submodules { get; set; }

        [XmlIgnore]
        public VirtualSubmoduleItems SelectedVirtualSubmoduleItem { get; set; }

        [XmlIgnore]
        public List<VirtualSubmoduleItems> VirtualSubmoduleItems { get; set; }

        /// <summary>
        /// The GSDML modules this module may be; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public IList<IGsdmlModule> UseableModules { get; set; }

        [XmlIgnore]
        public IGsdmlModule SelectedUseableModule { get; set; }

        public SerializableCollection<DiagnosticEntry> DiagnosticEntries { get; set; }

        public SerializableCollection<PortConfiguration> PortConfigurations { get; set; }

        public ModuleCategory Category { get; set; }

        public bool IsInterfaceModule { get; set; }

        public bool IsGSDMLAvailable { get; set; }

        public bool HasWhiteBaseUnit { get; set; }

        public bool IsImRecordAvailable { get; set; }

        public bool IsImRecordSupported { get; set; }

        public bool IsPortConfigurationAvailable { get; set; }

        public bool IsPortConfigurationReadable { get; set; }

        public bool IsModuleTypeSelected
        {
            get { return this.isModuleTypeSelected; }
            set { this.isModuleTypeSelected = value; this.OnPropertyChanged(); }
        }

        public bool IsEmpty { get; set; }

        /// <summary>
        /// True when I&amp;M data were read: the record holds an order number.
        /// </summary>
        [XmlIgnore]
        public bool HasImRecord => this.IMRecord != null && !string.IsNullOrEmpty(this.IMRecord.OrderID);

        public bool IsFailSafe { get; set; }

        public int ModuleOffset { get; set; }

        public bool IsFAddressConsistent { get; set; }

        [XmlIgnore]
        public string Name
        {
            get { return this.ModuleName; }
            set { this.ModuleName = value; }
        }

        [XmlIgnore]
        public ushort SlotNumber
        {
            // The cast keeps only the low 16 bits, so 65537 reads as 1. Only indexes from 0 to
            // 65535 round-trip.
            get { return (ushort)this.ModuleIndex; }
            set { this.ModuleIndex = value; }
        }

        uint IScannerModule.ModuleIdentNumber
        {
            get
            {
                uint number;
                // The prefix is removed wherever it occurs. Text that is empty or not hex gives 0;
                // for example "0x0000001A" gives 26.
                var text = (this.ModuleIdentNumber ?? string.Empty).Replace("0x", string.Empty).Replace("0X", string.Empty);
                return uint.TryParse(text, System.Globalization.NumberStyles.HexNumber, null, out number) ? number : 0;
            }

            set
            {
                // Always eight uppercase hex digits, such as 26 giving "0x0000001A", which the
                // getter parses back.
                this.ModuleIdentNumber = "0x" + value.ToString("X8");
            }
        }

        IScannerImData IScannerModule.ImData
        {
            get { return this.IMRecord; }
            // A value that is not an IMData is stored as null, and HasImRecord then reads false.
            set { this.IMRecord = value as IMData; }
        }

        /// <summary>
        /// This returns a new list, so changes to it leave the module's submodules as they are.
        /// </summary>
        IEnumerable<IScannerSubmodule> IScannerModule.Submodules => this.Submodules.Cast<IScannerSubmodule>().ToList();

        IEnumerable<IScannerPortConfiguration> IScannerModule.ScannerPortConfigurations => this.PortConfigurations.ToList();

        void IScannerModule.AddPortConfiguration(IScannerPortConfiguration portConfiguration)
        {
            // Any implementation other than PortConfiguration makes the cast throw.
            this.PortConfigurations.Add((PortConfiguration)portConfiguration);
        }

        public void AddSubmodule(IScannerSubmodule submodule)
        {
            var domainSubmodule = submodule as Submodule;
            // Other submodule types and ones already held are ignored, so adding the same
            // submodule twice has no effect.
            if (domainSubmodule != null && !this.Submodules.Contains(domainSubmodule))
            {
                this.Submodules.Add(domainSubmodule);
            }
        }

        /// <summary>
        /// A copy with channels and configuration records; submodules keep their main data only,
        /// since modules with very many submodules would take too long otherwise.
        /// </summary>
        public IModule Clone()
        {
            // The full list is kept so the finally block can restore it, even when serializing
            // throws.
            var submodules = this.Submodules;
            // The slim copies replace this module's own list for the length of the call, so
            // anything reading this module meanwhile sees them.
            this.Submodules = submodules.Select(s => new Submodule
            {
                Name = s.Name,
                Id = s.Id,
                SubslotNumber = s.SubslotNumber,
                SubmoduleIdentNumber = s.SubmoduleIdentNumber,
                IsUsedForParametrization = s.IsUsedForParametrization
            }).ToList();

            try
            {
                var serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(Module));
                using (var stream = new MemoryStream())
                {
                    serializer.Serialize(stream, this);
                    // Rewind the stream so deserializing starts at the first byte written.
                    stream.Position = 0;
                    // XmlSerializer builds the clone with the parameterless constructor, so
                    // ignored members such as IoDataInfo start as new, empty values.
                    var clone = (Module)serializer.Deserialize(stream);
                    // Ignored members are not serialized, so they are copied by hand. The lists
                    // are new, but the items in them are shared with this module.
                    clone.UseableModules = this.UseableModules.ToList();
                    clone.SelectedUseableModule = this.SelectedUseableModule;
                    clone.VirtualSubmoduleItems = this.VirtualSubmoduleItems.ToList();
                    clone.SelectedVirtualSubmoduleItem = this.SelectedVirtualSubmoduleItem;
                    return clone;
                }
            }
            finally
            {
                // Puts the full submodule list back, so this module is unchanged after the call.
                this.Submodules = submodules;
            }
        }
    }
}
