/*
 * Returns a new TopologyAdvancedComparison on every call, behind the factory interface.
 */
namespace Dorroro.TopologyControl.Comparison
{
    public class TopologyAdvancedComparisonFactory : ITopologyAdvancedComparisonFactory
    {
        public TopologyAdvancedComparison Create()
        {
            return new TopologyAdvancedComparison();
        }
    }
}
