using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// All parameter records of a submodule.
    /// </summary>
    public interface IGsdmlModuleConfigurationRecords
    {
        /// <summary>
        /// A string here, while IGsdmlModule holds its ident number as a uint.
        /// </summary>
        string ModuleIdentNumber { get; set; }

        string ModuleDescription { get; set; }

        int ModuleIndex { get; set; }

        IList<IGsdmlModuleConfigurationRecord> Records { get; }

        /// <summary>
        /// Of its own type, so it is kept apart from Records.
        /// </summary>
        IGsdmlModuleFConfigurationRecord FRecord { get; set; }

        void AddRecord(IGsdmlModuleConfigurationRecord record);
    }
}
