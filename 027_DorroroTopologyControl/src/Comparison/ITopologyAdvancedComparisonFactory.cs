/*
 * Declares the contract for creating TopologyAdvancedComparison instances.
 */
namespace Dorroro.TopologyControl.Comparison
{
    public interface ITopologyAdvancedComparisonFactory
    {
        TopologyAdvancedComparison Create();
    }
}
