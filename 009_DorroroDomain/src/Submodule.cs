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
            this.UseableSubmodules = new List<IGsdmlSubmodule>();
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public ushort SubslotNumber { get; set; }

        public uint SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// The submodule whose records carry the module's parameters.
        /// </summary>
        public bool IsUsedForParametrization { get; set; }

        public IoData IoDataInfo { get; set; }

        public ModuleConfigurationRecords ConfigurationRecords { get; set; }

        /// <summary>
        /// The GSDML submodules that fit the subslot; not written to snapshots.
        /// </summary>
        [XmlIgnore]
        public IList<IGsdmlSubmodule> UseableSubmodules { get; set; }

        [XmlIgnore]
        public IGsdmlSubmodule SelectedUseableSubmodule { get; set; }
    }
}
