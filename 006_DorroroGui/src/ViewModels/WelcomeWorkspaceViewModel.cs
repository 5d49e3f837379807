/*
 * Backs the welcome workspace, whose only behavior is pointing the help panel at the general help
 * page: it publishes that page on arrival and answers RequestHelpEvent while it is the navigation
 * target.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events;
using Velteza.UI.Common.ViewModels;
using System;

namespace Dorroro.Gui.ViewModels
{
    public class WelcomeWorkspaceViewModel : ViewModelBase, INavigationAware
    {
        private IEventAggregator eventAggregator;

        public WelcomeWorkspaceViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes the subscription added in OnNavigatedTo so help requests are answered by the
            // next view instead.
            eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(ShowHelp);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(ShowHelp);
            ShowHelp(null);
        }

        private void ShowHelp(object param)
        {
            eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(@"Help\docContent.html"));
        }
    }
}
