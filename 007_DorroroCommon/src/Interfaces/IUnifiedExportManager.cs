using Dorroro.Common.ExportManager;
using Velteza.Common.Base;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Writes the exports that the unified export dialog asks for, each with the exporter of its kind.
    /// </summary>
    public interface IUnifiedExportManager
    {
        /// <summary>
        /// Writes the topology of <paramref name="settings"/> to its path as XML.
        /// </summary>
        Result ExportTopologyToXml(ExportSettings settings);
    }
}
