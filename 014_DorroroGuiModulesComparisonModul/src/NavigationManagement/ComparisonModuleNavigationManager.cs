using Dorroro.Common.Events.Navigation.Comparison;
using Dorroro.Gui.Common.Regions;
using Prism.Events;
using Prism.Regions;

namespace Dorroro.Gui.Modules.ComparisonModule.NavigationManagement
{
    /// <summary>
    /// Shows the comparison toolbar and workspace (the views the module registers under these
    /// names) when a <see cref="NavigateToComparisonEvent"/> arrives.
    /// </summary>
    public class ComparisonModuleNavigationManager : IComparisonModuleNavigationManager
    {
        private readonly IRegionManager regionManager;

        public ComparisonModuleNavigationManager(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.regionManager = regionManager;
            eventAggregator.GetEvent<NavigateToComparisonEvent>().Subscribe(p => NavigateToComparison());
        }

        private void NavigateToComparison()
        {
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "ComparisonToolbar");
            regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "ComparisonWorkspace");
        }
    }
}
