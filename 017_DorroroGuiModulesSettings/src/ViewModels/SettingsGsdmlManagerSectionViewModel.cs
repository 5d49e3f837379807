using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Prism.Events;
using Prism.Regions;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the GSDML manager section: while it is shown, its button in the settings navigation
    /// bar and the settings button stay pressed, as the general section does for its own.
    /// </summary>
    public class SettingsGsdmlManagerSectionViewModel : ViewModelBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;

        public SettingsGsdmlManagerSectionViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            SetButtonStates(true);
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            SetButtonStates(false);
        }

        private void SetButtonStates(bool isShown)
        {
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleGSDML", isShown));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSettingsButton", isShown));
        }
    }
}
