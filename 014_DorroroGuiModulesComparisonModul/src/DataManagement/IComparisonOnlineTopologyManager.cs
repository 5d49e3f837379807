/*
 * Lifecycle contract for keeping the online topology entry current and refreshing the scanner.
 */
using Dorroro.TopologyControl.Comparison;
using Velteza.Common.Base;

namespace Dorroro.Gui.Modules.ComparisonModule.DataManagement
{
    public interface IComparisonOnlineTopologyManager
    {
        void Subscribe();
        void Unsubscribe();
        void Refresh();
    }
}
