using System.Collections.Generic;

namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// A parameter record of a submodule.
    /// </summary>
    public interface IGsdmlModuleConfigurationRecord
    {
        uint SubmoduleIdentNumber { get; set; }

        string ModuleItemId { get; set; }

        string Name { get; set; }

        int Index { get; set; }

        /// <summary>
        /// Length is set apart from Data, and nothing in this interface keeps the two equal.
        /// </summary>
        int Length { get; set; }

        int TransferSequence { get; set; }

        byte[] Data { get; set; }

        IList<IGsdmlModuleParameter> Parameters { get; }

        void AddParameter(IGsdmlModuleParameter parameter);
    }
}
