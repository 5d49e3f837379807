using System;

namespace Dorroro.TopologyControl.Comparison
{
    /// <summary>
    /// Defines an interface for the topology comparison factory
    /// </summary>
    public interface ITopologyAdvancedComparisonFactory
    {
        /// <summary>
        /// Creates a new topology comparison instance
        /// </summary>
        /// <returns>The comparison instance</returns>
        TopologyAdvancedComparison Create();
    }
}
