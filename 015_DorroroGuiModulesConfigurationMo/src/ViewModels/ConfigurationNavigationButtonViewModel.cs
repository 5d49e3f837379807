/*
 * Backs the toolbar button that opens the configuration area. Its command records a usage
 * statistic, then navigates the top toolbar and workspace regions to the configuration toolbar and
 * workspace. Both targets are resolved by their class names. IsChecked raises change notification
 * for the button's checked state, and the navigation callbacks accept every request without doing
 * anything.
 */
using Prism.Regions;
using Dorroro.Gui.Common.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Modules.ConfigurationModule.Views;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using System.Windows.Input;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels
{
    public class ConfigurationNavigationButtonViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager regionManager;
        private readonly IStatisticsManager statisticsManager;
        private bool isChecked;

        public ConfigurationNavigationButtonViewModel(IRegionManager regionManager, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.regionManager = regionManager;

            Initialize();
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public ICommand ShowConfigurationModuleView
        {
            get;
            set;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse the existing instance for any navigation request
            // instead of creating a new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        private void Initialize()
        {
            // The command is built once in the constructor; the public setter still lets callers
            // replace it.
            ShowConfigurationModuleView = new RelayCommand(p => ShowConfigurationModule());
        }

        private void ShowConfigurationModule()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_NavigationBar_Configuration");
            // typeof(...).Name yields the same strings as the nameof registrations in
            // ConfigurationModule.RegisterTypes, so renaming a view keeps both in step.
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, typeof(ConfigurationToolbar).Name);
            regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, typeof(ConfigurationWorkspace).Name);
        }
    }
}
