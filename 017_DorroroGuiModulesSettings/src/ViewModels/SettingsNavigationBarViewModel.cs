using System.Windows.Input;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.Settings.Views;
using Prism.Regions;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the settings navigation bar: each button shows its section in the settings workspace.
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
                showGeneralSectionView = showGeneralSectionView ?? new RelayCommand(p => ShowSection(nameof(SettingsGeneralSectionView)));
                return showGeneralSectionView;
            }
        }

        public ICommand ShowGSDMLManagerSectionView
        {
            get
            {
                showGsdmlManagerSectionView = showGsdmlManagerSectionView ?? new RelayCommand(p => ShowSection(nameof(SettingsGsdmlManagerSectionView)));
                return showGsdmlManagerSectionView;
            }
        }

        private void ShowSection(string viewName)
        {
            regionManager.RequestNavigate(SettingsModuleRegions.SettingsWorkspaceRegion, viewName);
        }
    }
}
