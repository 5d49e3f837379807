using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.ValueItemRanges;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles handles every logic about parsing, validating and assigning ModuleConfigurationRecord value ranges.
    /// </summary>
    public interface IGsdmlValueItemRangeManager
    {
        /// <summary>
        /// Gets the value item range manager to work with.
        /// </summary>
        IValueItemRangeManager RangeParser { get; }

        /// <summary>
        /// Assigns the value ranges to a given module configuration record.
        /// </summary>
        /// <param name="records">The record to assign.</param>
        void AssignModuleParameterRanges(ModuleConfigurationRecords records);
    }
}
