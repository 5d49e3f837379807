/*
 * Backs the Settings button in the main navigation bar: its command records a usage statistic and
 * then asks the settings navigation manager to show the settings workspace. It also takes part in
 * Prism region navigation, accepting every navigation request and doing nothing on arrival or
 * departure.
 */
using System.Windows.Input;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Modules.Settings.Management;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels
{
    public class SettingsModuleNavigationButtonViewModel : ViewModelBase, INavigationAware
    {
        private IRegionManager regionManager;
        private readonly IStatisticsManager statisticsManager;
        private IEventAggregator eventAggregator;
        private ISettingsNavigationManager navigationManager;

        public SettingsModuleNavigationButtonViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            ISettingsNavigationManager navigationManager, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.navigationManager = navigationManager;
        }

        private ICommand showSettingsModuleView;

        public ICommand ShowSettingsModuleView
        {
            get
            {
                // The command is created on first read and reused afterwards, so every binding
                // gets the same instance; the command parameter is ignored.
                showSettingsModuleView = showSettingsModuleView ?? new RelayCommand(p => ShowSettingsModule());
                return showSettingsModuleView;
            }
        }

        public void ShowSettingsModule()
        {
            // The counter is incremented before navigating, so a click is counted even if showing
            // the workspace throws.
            statisticsManager.IncrementStatisticsRecord("MainNavigationBar_Settings");

            navigationManager.ShowWorkspace();
        }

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
    }
}
