/*
 * Backs the IO test button of the main navigation bar. Its command counts the click, then
 * navigates the navigation toolbar region to the IO check toolbar and the workspace region to the
 * IO check workspace. The INavigationAware members accept every navigation request and do nothing
 * on entry or exit.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using System.Windows.Input;
    using Prism.Events;
    using Prism.Regions;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Regions;
    using Velteza.UI.Common.Commands;

    public class IoCheckModuleNavigationButtonViewModel : Velteza.Common.ViewModels.ViewModelBase, Prism.Regions.INavigationAware
    {
        #region Members

        private readonly Dorroro.Common.Interfaces.IStatisticsManager statisticsManager;
        private ICommand showIoCheckModuleView;
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="IoCheckModuleNavigationButtonViewModel"/>.
        /// </summary>
        public IoCheckModuleNavigationButtonViewModel(IRegionManager regionManager,
                                                      IEventAggregator eventAggregator,
                                                      Dorroro.Common.Interfaces.IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;

            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
        }

        #endregion Constructors

        #region Properties

        public ICommand ShowIoCheckModuleView
        {
            get
            {
                // The assignment expression caches and returns the command in one step, so it is
                // created once.
                return this.showIoCheckModuleView = this.showIoCheckModuleView ?? new RelayCommand(p => { this.ShowIoCheckModule(); });
            }
        }

        #endregion Properties

        #region Methods

        private void ShowIoCheckModule()
        {
            this.statisticsManager.IncrementStatisticsRecord("MainNavigationBar_IoTest");

            // The toolbar is switched before the workspace.
            this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");

            // A relative Uri holding just the registered view name.
            var workspace = new System.Uri("IoCheckWorkspace", System.UriKind.Relative);

            this.regionManager.RequestNavigate("WorkspaceRegion", workspace);
        }

        #endregion Methods

        #region INavigationAware Members

        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation instead of creating a
        /// new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion INavigationAware Members
    }
}
