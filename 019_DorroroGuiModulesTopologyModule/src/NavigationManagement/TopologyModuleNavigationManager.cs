/*
 * Switches the main window's regions to the topology views whenever NavigateToNetworkAnalysisEvent
 * is published. The constructor makes the subscription, so navigation responds as soon as an
 * instance exists. Both toolbar regions always change; the event's boolean decides whether the
 * workspace region changes too.
 */
#region using

using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Events.Navigation;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.TopologyModule.Views;

#endregion

namespace Dorroro.Gui.Modules.TopologyModule.NavigationManagement
{
    public class TopologyModuleNavigationManager : ITopologyModuleNavigationManager
    {
        #region fields

        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TopologyModuleNavigationManager" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="regionManager">The region manager.</param>
        public TopologyModuleNavigationManager(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;

            this.eventAggregator.GetEvent<NavigateToNetworkAnalysisEvent>().Subscribe(b => { NavigateToNetworkAnalysis(b); });
        }

        #endregion

        #region methods

        /// <summary>
        /// Navigates to network analysis.
        /// </summary>
        /// <param name="navigateWorkspace">if set to <c>true</c> [navigate workspace].</param>
        private void NavigateToNetworkAnalysis(bool navigateWorkspace)
        {
            // Views are requested by their class name, so each must be registered for navigation
            // under exactly that name.
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, typeof(TopologyToolbar).Name);
            this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, typeof(TopologyToolbarTop).Name);
            // With false only the toolbars change and the current workspace view stays in place.
            if (navigateWorkspace)
            {
                this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, typeof(TopologyWorkspace).Name);
            }
        }

        #endregion
    }
}
