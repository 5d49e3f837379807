using System.Windows.Input;
using Dorroro.Gui.Modules.Settings.Management;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the settings button of the home page and its description; clicking it opens the
    /// settings workspace.
    /// </summary>
    public class SettingsNavigationButtonViewModel : ViewModelBase
    {
        private readonly ISettingsNavigationManager navigationManager;
        private ICommand showSettingsView;

        public SettingsNavigationButtonViewModel(ISettingsNavigationManager navigationManager)
        {
            this.navigationManager = navigationManager;
        }

        public ICommand ShowSettingsView
        {
            get
            {
                showSettingsView = showSettingsView ?? new RelayCommand(p => navigationManager.ShowWorkspace());
                return showSettingsView;
            }
        }
    }
}
