using Velteza.Common.Base;
using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Import manager to FDT topologies
    /// </summary>
    public interface ITopologyImportManager
    {
        /// <summary>
        /// Import a FDT topology.
        /// </summary>
        /// <param name="path">Path to the topology file.</param>
        /// <returns>Succes / Fail result.</returns>
        Result<Topology> GetCAxTopology(string path, bool filterTopology = true);
    }
}
