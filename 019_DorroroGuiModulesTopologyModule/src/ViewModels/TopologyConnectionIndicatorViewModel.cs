/*
 * Exposes the network scanner's connection state and status to a view indicator and offers a
 * command that opens the network adapter selector. The properties read the scanner directly, so
 * RefreshStatus only raises change notifications. Scanner StatusChanged events are marshalled to
 * the constructing thread's dispatcher. Opening the selector adds a one-shot subscription that
 * navigates both regions back once an adapter is set.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.TopologyModule.Views;
using Dorroro.TopologyControl.CustomGraph;
using Velteza.Common.ViewModels;
using Velteza.Scanner.Common.Interfaces;
using Velteza.UI.Common.Commands;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels {
    public class TopologyConnectionIndicatorViewModel : ViewModelBase {

        #region fields

        private INetworkAdaptersManager networkAdapters;
        private readonly INetworkScannerManager networkScanner;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;

        private readonly Dispatcher dispatcher;

        private RelayCommand showNetworkAdaptersSelector;
        #endregion

        #region constructor

        public TopologyConnectionIndicatorViewModel(INetworkScannerManager networkScanner, INetworkAdaptersManager networkAdapters, IRegionManager regionManager, IEventAggregator eventAggregator) {
            this.networkAdapters = networkAdapters;
            this.networkScanner = networkScanner;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;

            dispatcher = Dispatcher.CurrentDispatcher;

            // Raised once at construction so that bindings read the initial values.
            RefreshStatus();

            // Weak registration, so the scanner does not keep this view model alive.
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(networkScanner, "StatusChanged", NetworkScanner_StatusChanged);
        }

        #endregion

        #region properties 

        public bool IsConnected {
            get {
                return networkScanner.IsScanning;
            }
        }

        public DorroroState Status {
            get {
                return networkScanner.ScannerStatus;
            }
        }

        public ICommand ShowNetworkAdapterSelector {
            get {
                // Created on first access and reused after that.
                return showNetworkAdaptersSelector ?? (showNetworkAdaptersSelector = new RelayCommand(
                    a => {
                        ShowNetworkAdaptersSelectorView();
                    }));
            }
        }
        #endregion

        #region private methods

        private void NetworkScanner_StatusChanged(object sender, DorroroStatusChangeEventArgs e) {
            // Notifications are raised on the dispatcher thread, and the scanner's thread waits
            // for them.
            dispatcher.Invoke(() => {
                RefreshStatus();
            });
        }

        private void RefreshStatus() {
            OnPropertyChanged("Status");
            OnPropertyChanged("IsConnected");
        }

        private void ShowNetworkAdaptersSelectorView() {
            regionManager.RequestNavigate("WorkspaceRegion", "NetworkAdapterSelector");
            // Unsubscribing first keeps a single subscription if the selector is opened
            // repeatedly.
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Unsubscribe(NetworkAdapterSet);
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(NetworkAdapterSet);
        }

        /// <summary>
        /// Removes itself first so that it reacts only once. When no adapter is set, nothing
        /// navigates back and the selector stays open.
        /// </summary>
        private void NetworkAdapterSet(bool isAdapterSet) {
            eventAggregator.GetEvent<SetNetworkAdapterEvent>().Unsubscribe(NetworkAdapterSet);
            if (isAdapterSet) {
                regionManager.Regions[MainWindowRegions.WorkspaceRegion].NavigationService.Journal.GoBack();
                regionManager.Regions[MainWindowRegions.NavigationToolbarRegion].NavigationService.Journal.GoBack();
            }
        }

        #endregion

    }
}
