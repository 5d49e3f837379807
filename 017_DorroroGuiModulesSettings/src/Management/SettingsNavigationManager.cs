/*
 * Coordinates the settings area with the rest of the window through Prism events: it shows the
 * settings workspace and makes sure a network adapter is chosen before a caller goes on. A caller
 * raises the check event with a callback. The manager stores it, then either calls it at once or
 * sends the user to the adapter selector and calls it when the set-adapter event reports a choice.
 * The stored callback stays until the clear event arrives, and each later set-adapter event
 * invokes it again.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.Settings.Properties;
using Dorroro.Gui.Modules.Settings.Views;
using Velteza.Common.ViewModels;
using Velteza.Scanner.Common.Interfaces;
using Velteza.UI.Common.Services;
using System;
using System.Linq;
using System.Windows;

namespace Dorroro.Gui.Modules.Settings.Management
{
    public interface ISettingsNavigationManager
    {
        void ShowWorkspace();
    }

    public class SettingsNavigationManager : ViewModelBase, ISettingsNavigationManager
    {
        #region Private Fields
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly IMessageBoxService messageBoxService;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Callback from the last adapter check; every adapter-set notification invokes it with the
        /// outcome until it is cleared.
        /// </summary>
        private Action<bool> networkAdapterSetCallback;
        #endregion

        #region Constructor
        public SettingsNavigationManager(INetworkAdaptersManager adaptersManager, IMessageBoxService messageBoxService, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.adaptersManager = adaptersManager;
            this.messageBoxService = messageBoxService;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;

            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(NetworkAdapterSet);
            this.eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Subscribe(CheckAdapter);
            this.eventAggregator.GetEvent<ShowSettingsEvent>().Subscribe(ShowWorkspace);
            this.eventAggregator.GetEvent<ClearSettingsNavigationStateEvent>().Subscribe(Clear);
        }
        #endregion

        #region Public Methods
        public void Clear()
        {
            networkAdapterSetCallback = null;
        }
        public void ShowWorkspace()
        {
            // Navigates only when the settings view is not already the first active workspace
            // view; First throws if the region has no active view.
            if (regionManager.Regions[MainWindowRegions.WorkspaceRegion].ActiveViews.First().GetType() != typeof(SettingsWorkspaceView))
            {
                regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, nameof(SettingsTopNavigationBarView));
                regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, nameof(SettingsWorkspaceView));
            }
        }
        #endregion

        #region Private Methods
        private void CheckAdapter(Action<bool> currentCallback)
        {
            networkAdapterSetCallback = currentCallback;

            // If no adapter is set
            if (!adaptersManager.IsAdapterSelected)
            {
                // OK is the offline button here, so any other result, including closing the
                // dialog, leads to the selector.
                if (messageBoxService.ShowConfirmation(Resources.Msg_DorroroSettings_NavigationManager_AdapterSelectedTitle,
                                                       Resources.Msg_DorroroSettings_NavigationManager_AdapterSelectedMessage,
                                                       Resources.Msg_DorroroSettings_NavigationManager_AdapterSelectedOfflineButton,
                                                       Resources.Msg_DorroroSettings_NavigationManager_AdapterSelectedSelectButton,
                                                       MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                {
                    ShowWorkspace();
                    regionManager.RequestNavigate(SettingsModuleRegions.SettingsWorkspaceRegion, "NetworkAdapterSelector");
                    // The callback waits in the field until SetNetworkAdapterEvent reports the
                    // user's choice.
                    networkAdapterSetCallback = currentCallback;
                }
                else NetworkAdapterSet(adaptersManager.IsAdapterSelected);
            }
            else OnAdapterSet(adaptersManager.IsAdapterSelected);
        }

        private void NetworkAdapterSet(bool isAdapterSet)
        {
            OnAdapterSet(isAdapterSet);

            if (isAdapterSet && networkAdapterSetCallback != null)
            {
                // Steps both regions back one journal entry, returning from the selector to the
                // previous views only when an adapter was actually set and a caller is waiting.
                regionManager.Regions[MainWindowRegions.WorkspaceRegion].NavigationService.Journal.GoBack();
                regionManager.Regions[MainWindowRegions.NavigationToolbarRegion].NavigationService.Journal.GoBack();
            }
        }

        private void OnAdapterSet(bool isAdapterSet)
        {
            networkAdapterSetCallback?.Invoke(isAdapterSet);
        }

        /// <summary>
        /// Adapters matching the event payload signature; the payload is ignored.
        /// </summary>
        private void ShowWorkspace(object param)
        {
            ShowWorkspace();
        }

        private void Clear(object param)
        {
            Clear();
        }
        #endregion
    }
}
