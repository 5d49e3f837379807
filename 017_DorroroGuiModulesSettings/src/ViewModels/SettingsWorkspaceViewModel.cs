using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.Settings.Views;
using Prism.Regions;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the settings workspace: each time it is shown, its section region opens on the general
    /// settings, the section that the navigation bar shows expanded, with its toolbar.
    /// </summary>
    public class SettingsWorkspaceViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager regionManager;

        public SettingsWorkspaceViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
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
            regionManager.RequestNavigate(SettingsModuleRegions.SettingsWorkspaceRegion, nameof(SettingsGeneralSectionView));
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, nameof(SettingsNavigationToolbarView));
        }
    }
}
