/*
 * Shows the network scanner's scanning flag and status to a view. Bindings refresh whenever the
 * scanner raises StatusChanged. Its command moves the settings regions to the network adapter
 * selector. It then listens for SetNetworkAdapterEvent and, once an adapter is set, steps the
 * workspace and navigation toolbar back to where they were.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels
{
    public class ConfigurationConnectionIndicatorViewModel : ViewModelBase
    {
        private readonly Dispatcher dispatcher;
        private readonly INetworkScannerManager networkScanner;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private RelayCommand showNetworkAdaptersSelector;

        public ConfigurationConnectionIndicatorViewModel(INetworkScannerManager networkScanner, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            // Captures the dispatcher of the constructing thread. StatusChanged handlers use it to
            // raise property changes on that thread even when the scanner fires from elsewhere.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.networkScanner = networkScanner;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;

            // A weak handler means the scanner's event does not keep this view model alive after
            // its view is gone.
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(this.networkScanner, "StatusChanged", NetworkScanner_StatusChanged);
        }

        public bool IsConnected
        {
            get
            {
                return networkScanner.IsScanning;
            }
        }

        public DorroroState Status
        {
            get
            {
                return networkScanner.ScannerStatus;
            }
        }

        public ICommand ShowNetworkAdapterSelector
        {
            get
            {
                // The command is created on first read and reused afterwards.
                return showNetworkAdaptersSelector ?? (showNetworkAdaptersSelector = new RelayCommand(a =>
                {
                    ShowNetworkAdaptersSelectorView();
                }));
            }
        }

        private void NetworkScanner_StatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // Invoke is synchronous, so the thread raising StatusChanged waits until both
            // notifications are processed.
            dispatcher.Invoke(() =>
            {
                OnPropertyChanged("Status");
                OnPropertyChanged("IsConnected");
            });
        }

        private void ShowNetworkAdaptersSelectorView()
        {
            regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "SettingsNavigationBarView");
            regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "SettingsWorkspaceView");
            regionManager.RequestNavigate("SettingsSectionRegion", "NetworkAdapterSelector");
            // Removing any earlier subscription first means repeated clicks leave a single
            // handler, not one per click.
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Unsubscribe(NetworkAdapterSet);
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(NetworkAdapterSet);
        }

        private void NetworkAdapterSet(bool isAdapterSet)
        {
            // The handler is one-shot: it detaches on the first event whether or not an adapter
            // was set.
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Unsubscribe(NetworkAdapterSet);

            if (isAdapterSet)
            {
                // Each GoBack undoes one step, reversing the workspace and toolbar navigations
                // made in ShowNetworkAdaptersSelectorView; SettingsSectionRegion is left as is.
                regionManager.Regions[MainWindowRegions.WorkspaceRegion].NavigationService.Journal.GoBack();
                regionManager.Regions[MainWindowRegions.NavigationToolbarRegion].NavigationService.Journal.GoBack();
            }
        }
    }
}
