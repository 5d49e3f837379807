using System.Windows.Input;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.Interfaces;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the settings toolbar: Save writes the options the sections changed (some, like the
    /// subnets to scan, are only kept in memory until then) to the options file; Cancel reads the
    /// file again, so what was not saved is dropped.
    /// </summary>
    public class SettingsToolbarViewModel : ViewModelBase
    {
        private readonly IOptionsManagerV2 optionsManager;
        private ICommand executeSaveSettings;
        private ICommand cancelSettings;

        public SettingsToolbarViewModel(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
        }

        public string ExecuteButtonText => Resources.Tooltip_DorroroSettings_Views_SettingsNavigationToolbar_SaveSettings;

        public ICommand ExecuteSaveSettings => executeSaveSettings ?? (executeSaveSettings = new RelayCommand(p => optionsManager.SaveOptions()));

        public ICommand CancelSettings => cancelSettings ?? (cancelSettings = new RelayCommand(p => optionsManager.LoadOptions()));
    }
}
