using System.Windows.Input;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.Settings.Views;
using Prism.Regions;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the settings navigation bar: each button shows its section in the settings workspace
    /// and the section's toolbar (the general section's is the one that saves the options).
    /// </summary>
    public class SettingsNavigationBarViewModel : ViewModelBase
    {
        private readonly IRegionManager regionManager;
        private ICommand showGeneralSectionView;
        private ICommand showGsdmlManagerSectionView;

        public SettingsNavigationBarViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }

        public ICommand ShowGeneralSectionView
        {
            get
            {
                // Created on first read and reused after that.
                showGeneralSectionView = showGeneralSectionView ?? new RelayCommand(p => ShowSection(nameof(SettingsGeneralSectionView), nameof(SettingsNavigationToolbarView)));
                return showGeneralSectionView;
            }
        }

        public ICommand ShowGSDMLManagerSectionView
        {
            get
            {
                showGsdmlManagerSectionView = showGsdmlManagerSectionView ?? new RelayCommand(p => ShowSection(nameof(SettingsGsdmlManagerSectionView), nameof(SettingsGsdmlManagerToolbarView)));
                return showGsdmlManagerSectionView;
            }
        }

        /// <summary>
        /// Both names must match the names the views are registered under for navigation. The
        /// general section pairs with SettingsNavigationToolbarView.
        /// </summary>
        private void ShowSection(string viewName, string toolbarName)
        {
            // The workspace is navigated before the toolbar.
            regionManager.RequestNavigate(SettingsModuleRegions.SettingsWorkspaceRegion, viewName);
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, toolbarName);
        }
    }
}
