using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Velteza.Common.Base;
using System.Threading.Tasks;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Manager to handle topology comparison functionality
    /// </summary>
    public interface ITopologyComparisonManager
    {
        /// <summary>
        /// Compares two topologies
        /// </summary>
        /// <param name="firstTopoFilePath">Path to the first topology file (the base toplogy)</param>
        /// <param name="secondTopoFilePath">Patht to the second topology to compare</param>
        /// <param name="configuration">Configuration of the comparison thad was done by the scan phase or the user</param>
        /// <returns><see cref="Result{T}"/> indicating success or containing an error code on fail</returns>
        Task<Result<bool>> CompareTopologies(string firstTopoFilePath, string secondTopoFilePath, IComparisonConfiguration configuration);

        /// <summary>
        /// Compares two topologies
        /// </summary>
        /// <param name="topoA">Topology of the first topology file (the base toplogy)</param>
        /// <param name="topoB">Topology of the second topology to compare</param>
        /// <param name="configuration">Configuration of the comparison thad was done by the scan phase or the user</param>
        /// <returns><see cref="Result{T}"/> indicating success or containing an error code on fail</returns>
        Task<Result<bool>> CompareTopologies(Topology topoA, Topology topoB, IComparisonConfiguration configuration);
    }
}
