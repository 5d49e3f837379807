namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Dorroro.Domain.Base;
    using Dorroro.Domain.Gsdml;
    using Velteza.Gsdml.Domain.Interfaces;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A submodule in a subslot of a module, with its IO data and parameter records.
    /// </summary>
    [Serializable]
    public class Submodule : NotifyPropertyChanged, IScannerSubmodule
    {
        public Submodule()
        {
            this.Name = string.Empty;
            this.Id = string.Empty;
            this.IoDataInfo = new IoData();
            this.UseableSubmodules = new List<UseableSubmoduleItem>();
            this.Channels = new List<Channel>();
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public int SubslotNumber { get; set; }

        public int SubmoduleIdentNumber { get; set; }

        ushort IScannerSubmodule.SubslotNumber
        {
            get { return (ushort)this.SubslotNumber; }
            set { this.SubslotNumber = value; }
        }

        uint IScannerSubmodule.SubmoduleIdentNumber
        {
            get { return unchecked((uint)this.SubmoduleIdentNumber); }
            set { this.SubmoduleIdentNumber = unchecked((int)value); }
        }

        /// <summary>
        /// The submodule whose records carry the module's parameters.
        /// </summary>
        public bool IsUsedForParametrization { get; set; }

        /// <summary>
        /// The IO data of the IO check; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public IoData IoDataInfo { get; set; }

        /// <summary>
        /// The channels of the submodule from an engineering project.
        /// </summary>
        public List<Channel> Channels { get; set; }

        public ModuleConfigurationRecords ConfigurationRecords { get; set; }

        /// <summary>
        /// The GSDML submodules that fit the subslot; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public IList<UseableSubmoduleItem> UseableSubmodules { get; set; }

        [XmlIgnore]
        public UseableSubmoduleItem SelectedUseableSubmodule { get; set; }

        /// <summary>
        /// Added for a subslot the GSDML file declares but the device did not report.
        /// </summary>
        public bool IsArtificial { get; set; }

        /// <summary>
        /// The subslots that the GSDML file allows this submodule in; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public HashSet<int> AllowedInSubSlots { get; set; }
    }
}
