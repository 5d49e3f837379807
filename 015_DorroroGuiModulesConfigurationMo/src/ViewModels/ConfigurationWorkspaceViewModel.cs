/*
 * Drives the configuration workspace, which shows an offline topology loaded from files beside the
 * online topology found by the network scanner. Everything is coordinated through Prism's event
 * aggregator and navigation. The constructor subscribes to events for the whole life of the
 * object. OnNavigatedTo subscribes to the events that load files and help, and OnNavigatedFrom
 * removes those subscriptions again. A loaded file goes through topologyManager.AddFile, and the
 * selected snapshot's devices then flow into DeviceListVm and DeviceCollection and out to
 * subscribers. The fields isTopologyLoaded, refreshActive and isConfigurationViewActive together
 * decide when LoadTopology may push the scanner's online topology.
 */
using Microsoft.Win32;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Exceptions;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.ConfigurationModule.Properties;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Common.Interfaces;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels
{
    using Dorroro.Common.Events;
    using Dorroro.Common.Static;
    using Velteza.Common.ViewModels;
    using System.Windows;
    using System.Windows.Threading;

    public class ConfigurationWorkspaceViewModel : ViewModelBase, INavigationAware
    {
        private readonly ITopologyManager topologyManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly INetworkScannerManager scannerManager;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// This is the dispatcher of the thread that built the object. Snapshot loading and scanner
        /// status callbacks are marshalled onto it.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Set to true once LoadTopology has published the online topology, so it is not published
        /// again. Refresh and SetNetworkAdapterEvent clear it so that the next LoadTopology
        /// publishes again.
        /// </summary>
        private bool isTopologyLoaded;



        private DeviceListViewModel deviceListVm;
        /// <summary>
        /// This list shows the scanner's online topology, while DeviceListVm shows the devices of
        /// the selected file.
        /// </summary>
        private DeviceListViewModel onlineDeviceListVm;
        private FileListViewModel fileListVm;
        /// <summary>
        /// Holds the devices of the selected snapshot. It is null until a snapshot is selected or
        /// SetDefault runs, and SetDefault replaces it with an empty collection.
        /// </summary>
        private SerializableCollection<IDevice> deviceCollection;
        private bool isOnlineTopologyVisible;
        private bool refreshActive;
        /// <summary>
        /// True only between a successful OnNavigatedTo and the next OnNavigatedFrom. LoadTopology
        /// does nothing while it is false.
        /// </summary>
        private bool isConfigurationViewActive;
        private ConfigurationWorkspaceLayoutViewModel layout;
        public ConfigurationWorkspaceViewModel(IContainerProvider container,
          ITopologyManager topologyManager,
          IEventAggregator eventAggregator,
          IRegionManager regionManager,
          INetworkScannerManager scannerManager,
          INetworkAdaptersManager networkAdaptersManager,
          IMessageBoxService messageBoxService,
          ICommunicationManager communicationManager,
          IDialogService dialogService,
          IDataGridManager dataGridManager,
          IDeviceIndicationManager deviceIndicationManager)
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            this.topologyManager = topologyManager;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.adaptersManager = networkAdaptersManager;
            this.messageBoxService = messageBoxService;
            this.scannerManager = scannerManager;
            Layout = new ConfigurationWorkspaceLayoutViewModel();

            DeviceListVm = container.Resolve<DeviceListViewModel>();
            OnlineDeviceListVm = container.Resolve<DeviceListViewModel>();
            FileListVm = new FileListViewModel(topologyManager, eventAggregator, messageBoxService);

            // A weak handler is used so that the scanner manager's StatusChanged event does not
            // keep this view model alive.
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(this.scannerManager, nameof(this.scannerManager.StatusChanged), this.ScannerManager_StatusChanged);

            // Unlike the subscriptions in OnNavigatedTo, these last for the whole life of the
            // object. Refresh handles both RefreshEvent and NetworkAdapterChangedEvent.
            this.eventAggregator.GetEvent<RemoveSnapshotEvent>().Subscribe(this.RemoveSnapshot);
            this.eventAggregator.GetEvent<ShowOnlineConfiguredTopologyEvent>().Subscribe(this.SwitchVisibleTopology);
            this.eventAggregator.GetEvent<RefreshEvent>().Subscribe(this.Refresh);
            this.eventAggregator.GetEvent<NetworkAdapterChangedEvent>().Subscribe(this.Refresh);
            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(this.NetworkAdapterChanged);
        }

        /// <summary>
        /// The argument is ignored. Clearing the flag only makes the next LoadTopology publish the
        /// online topology again.
        /// </summary>
        private void NetworkAdapterChanged(bool obj)
        {
            this.isTopologyLoaded = false;
        }

        #region Properties

        public ConfigurationWorkspaceLayoutViewModel Layout
        {
            get { return layout; }
            set { this.layout = value; OnPropertyChanged(nameof(Layout)); }
        }
        public DeviceListViewModel DeviceListVm
        {
            get { return deviceListVm; }
            set { this.deviceListVm = value; OnPropertyChanged(nameof(this.DeviceListVm)); }
        }

        public DeviceListViewModel OnlineDeviceListVm
        {
            get { return onlineDeviceListVm; }
            set { this.onlineDeviceListVm = value; OnPropertyChanged(nameof(this.OnlineDeviceListVm)); }
        }

        public FileListViewModel FileListVm
        {
            get { return fileListVm; }
            set { this.fileListVm = value; OnPropertyChanged(nameof(this.FileListVm)); }
        }

        public bool IsOnlineTopologyVisible
        {
            get { return isOnlineTopologyVisible; }
            set
            {
                isOnlineTopologyVisible = value;
                OnPropertyChanged(nameof(IsOnlineTopologyVisible));
            }
        }

        public SerializableCollection<IDevice> DeviceCollection
        {
            get { return deviceCollection; }
            set
            {
                deviceCollection = value;
                OnPropertyChanged(nameof(DeviceCollection));
            }
        }

        #endregion Properties

        #region Events



        private void LoadSnapshotTopology(IEnumerable<String> fileNames)
        {
            // Invoke is synchronous, so the publisher waits until every file has been loaded and
            // every error box has been shown.
            this.dispatcher.Invoke(() => LoadSnapshotTopologyUs(fileNames)
            );
        }
        /// <summary>
        /// Each file that fails shows its own error and the loop moves on to the next name. An
        /// empty or null name resets the view through SetDefault. Unlike LoadConfigurationTopology,
        /// this method does not select what it loads.
        /// </summary>
        private void LoadSnapshotTopologyUs(IEnumerable<string> fileNames)
        {
            foreach (var fileName in fileNames)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        topologyManager.AddFile(new LoadTopologyFromFileArgs(fileName, true, true));
                    }
                    catch (DorroroException exc)
                    {
                        // For a DorroroException its own message is shown; the other two exception
                        // types get the generic message from the resources.
                        this.messageBoxService.ShowError(Resources.Msg_ConfigurationModule_LoadingFailed_Title,
                            exc.Message);
                    }
                    catch (InvalidOperationException)
                    {
                        this.messageBoxService.ShowError(Resources.Msg_ConfigurationModule_LoadingFailed_Title,
                            Resources.Msg_ConfigurationModule_LoadingFailed_Message);
                    }
                    catch (TargetInvocationException)
                    {
                        this.messageBoxService.ShowError(Resources.Msg_ConfigurationModule_LoadingFailed_Title,
                            Resources.Msg_ConfigurationModule_LoadingFailed_Message);
                    }
                }
                else
                {
                    this.SetDefault();
                }
            }
        }
        #endregion Events

        #region Region Actions



        #endregion Region Actions

        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance every time this view is navigated to,
            // so subscriptions and state carry over between visits.
            return true;
        }

        /// <summary>
        /// This undoes OnNavigatedTo: it clears the active flag, turns off both navigation buttons
        /// and drops the subscriptions made there. It also tells subscribers to stop the
        /// configuration subscription and to clear the search results and device list.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.isConfigurationViewActive = false;
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs(@"ToggleConfiguration", false));
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs(@"ToggleNetworkAnalysis", false));
            this.eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Unsubscribe(this.LoadSelectedTopology);
            this.eventAggregator.GetEvent<LoadConfigurationTopologyEvent>().Unsubscribe(this.LoadConfigurationTopology);
            this.eventAggregator.GetEvent<SubscribeConfigurationEvent>().Publish(false);
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
            this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(null);
            this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs(@"NetworkAnalysis"));
            this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Unsubscribe(this.LoadSnapshotTopology);

            this.OnlineDeviceListVm.UnsubscribeEvents();
            this.DeviceListVm.UnsubscribeEvents();

            // The search box in the search region is swapped for the empty control.
            regionManager.RequestNavigate(MainWindowRegions.SearchRegion, @"EmptySearchBoxAreaControl");
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without an adapter the method returns early, so no subscriptions are made and
            // isConfigurationViewActive stays false. The callback passed with the event decides
            // what happens next.
            if (!this.adaptersManager.IsAdapterSelected)
            {
                this.eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(this.NetworkAdapterSet);
                return;
            }

            regionManager.RequestNavigate(MainWindowRegions.SearchRegion, @"SearchBoxControl");
            regionManager.RequestNavigate(@"ConfigurationRegion", @"ConfigurationTopologyControl");

            this.OnlineDeviceListVm.SubscribeEvents();
            this.DeviceListVm.SubscribeEvents();

            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs(@"ToggleConfiguration", true));
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs(@"ToggleNetworkAnalysis", true));
            this.eventAggregator.GetEvent<SubscribeConfigurationEvent>().Publish(true);
            // The flag is set before LoadTopology runs further down, because LoadTopology requires
            // it.
            this.isConfigurationViewActive = true;
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Subscribe(this.LoadSnapshotTopology);
            this.eventAggregator.GetEvent<LoadConfigurationTopologyEvent>().Subscribe(this.LoadConfigurationTopology);
            this.eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Subscribe(this.LoadSelectedTopology);

            this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(this.DeviceCollection);
            // Before any snapshot is selected DeviceCollection is null, and it is then published
            // as an empty list.
            var deviceList = this.DeviceCollection?.ToList() ?? new List<IDevice>();
            this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs(@"NetworkAnalysis", deviceList.ToList(), DataGridIds.DeviceList));

            this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);
            // First the online topology is pushed if it is ready, then the help page is shown, and
            // finally the view is reset if the selected file is gone.
            this.LoadTopology();
            this.ShowHelp(null);
            this.CheckSelectedTopologies();
        }

        #endregion

        #region Methods
        /// <summary>
        /// There are two cases. If no file is selected, the view is reset. If the selected file is
        /// no longer among OfflineSnapshots, RemoveSnapshot is called, which finds it equal to
        /// SelectedFile and so also calls SetDefault.
        /// </summary>
        private void CheckSelectedTopologies()
        {
            //file is not checked
            if (this.FileListVm.SelectedFile == null)
            {
                this.SetDefault();
            }

            if (this.FileListVm.SelectedFile != null && !this.topologyManager.OfflineSnapshots.Contains(this.FileListVm.SelectedFile))
            {
                this.RemoveSnapshot(this.FileListVm.SelectedFile);
            }
        }

        private void Refresh(object parameter)
        {
            // The flag is cleared even when no scan starts, so the next LoadTopology publishes
            // again.
            this.isTopologyLoaded = false;
            // The && short-circuits, so SelectedAdapter is read only when an adapter is selected.
            // An adapter whose network is unavailable takes the else branch.
            if (this.adaptersManager.IsAdapterSelected && this.adaptersManager.SelectedAdapter.IsNetworkAvailable)
            {

                // If the scanner refuses the refresh, nothing else happens: refreshActive stays
                // false and no RefreshTopologyEvent is published.
                if (this.scannerManager.Refresh())
                {
                    // refreshActive blocks LoadTopology until the scanner reports Idle, so stale
                    // online data is not shown mid-scan.
                    this.refreshActive = true;
                    this.eventAggregator.GetEvent<RefreshTopologyEvent>().Publish(true);
                }
            }
            else
            {
                this.eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(this.NetworkAdapterSet);
            }
        }

        /// <summary>
        /// Files are loaded in order, and the last one that succeeds is selected. Example with
        /// names "a", "" and "b", where "b" fails: "a" loads, "" calls SetDefault, and "b" shows an
        /// error without replacing snapshot. After the loop "a" is selected again, on top of the
        /// reset.
        /// </summary>
        private void LoadConfigurationTopology(IEnumerable<String> fileNames)
        {
            OfflineSnapshot snapshot = null;
            Topology topology = null;
            foreach (var fileName in fileNames)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    try
                    {
                        snapshot = this.topologyManager.AddFile(new LoadTopologyFromFileArgs(fileName, true, true));
                        topology = snapshot.Topology;
                    }
                    catch (DorroroException exc)
                    {
                        string title = Properties.Resources.Msg_ConfigurationModule_ViewModels_ConfigurationWorkspace_LoadingFailedTitle;
                        this.messageBoxService.ShowError(title, exc.Message);
                    }
                    catch (InvalidOperationException)
                    {
                        string title = Properties.Resources.Msg_ConfigurationModule_ViewModels_ConfigurationWorkspace_LoadingFailedTitle;
                        string message = Properties.Resources.Msg_ConfigurationModule_ViewModels_ConfigurationWorkspace_LoadingFailedMsg;

                        this.messageBoxService.ShowError(title, message);
                    }
                    catch (TargetInvocationException)
                    {
                        string title = Properties.Resources.Msg_ConfigurationModule_ViewModels_ConfigurationWorkspace_LoadingFailedTitle;
                        string message = Properties.Resources.Msg_ConfigurationModule_ViewModels_ConfigurationWorkspace_LoadingFailedMsg;

                        this.messageBoxService.ShowError(title, message);
                    }
                }
                else
                {
                    this.SetDefault();
                }
            }
            // This is non-null only if at least one AddFile call succeeded.
            if (topology != null)
            {
                this.LoadSelectedTopology(snapshot);
            }
        }

        /// <summary>
        /// A null snapshot, or a snapshot without a topology, is ignored and leaves the current
        /// view unchanged.
        /// </summary>
        private void LoadSelectedTopology(OfflineSnapshot selectedSnapshot)
        {

            if (selectedSnapshot != null)
            {
                var topology = selectedSnapshot.Topology;
                if (topology != null)
                {
                    this.FileListVm.SetSelectedFile(selectedSnapshot);
                    this.DeviceListVm.SetDeviceList(topology.DeviceCollection);
                    // Both device lists are always read-only in this workspace. Every path that
                    // fills them sets IsReadOnly to true.
                    this.DeviceListVm.IsReadOnly = true;
                    this.DeviceCollection = topology.DeviceCollection;
                    // Subscribers receive the topology itself, and the devices are published
                    // separately just below.
                    this.eventAggregator.GetEvent<ShowConfigurationTopologyEvent>().Publish(topology);
                    this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(this.DeviceCollection);


                    // A null DeviceCollection falls back to an empty list. The second ToList makes
                    // one more copy that goes into the search arguments.
                    var deviceList = this.DeviceCollection?.ToList() ?? new List<IDevice>();
                    this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", deviceList.ToList(), DataGridIds.DeviceList));

                }
            }
        }

        /// <summary>
        /// The view is reset only when the removed snapshot is the selected one, compared with ==.
        /// Removing any other snapshot changes nothing here.
        /// </summary>
        private void RemoveSnapshot(OfflineSnapshot snapshot)
        {
            //check if this is the according file to remove, else it is not necessary
            if (this.FileListVm.SelectedFile == snapshot)
            {
                this.SetDefault();
            }
        }

        /// <summary>
        /// New empty collections replace the device data, and a null topology is published to clear
        /// the topology view. The file list selection is not changed.
        /// </summary>
        private void SetDefault()
        {
            this.DeviceListVm.SetDeviceList(new SerializableCollection<IDevice>());
            this.DeviceListVm.IsReadOnly = true;
            this.DeviceCollection = new SerializableCollection<IDevice>();
            this.eventAggregator.GetEvent<ShowConfigurationTopologyEvent>().Publish(null);
        }



        private void ScannerManager_StatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // BeginInvoke queues the work without waiting, so the scanner's thread is not blocked.
            this.dispatcher.BeginInvoke(new Action(() => {
                // Only the Idle state matters here. After a Refresh has set refreshActive, Idle
                // clears it and retries LoadTopology. If the view is inactive at that time, the
                // load waits for the next OnNavigatedTo, because isTopologyLoaded is still false.
                if (e.State == DorroroState.Idle)
                {
                    this.refreshActive = false;
                    this.LoadTopology();
                }
            }));
        }
        private void SwitchVisibleTopology(object parameter)
        {
            // Each event flips the visibility once; the parameter is ignored.
            this.IsOnlineTopologyVisible = !this.IsOnlineTopologyVisible;
        }

        private void LoadTopology()
        {
            // All four conditions must hold: the scanner has a topology, the view is active, the
            // topology has not been published since the last reset, and no refresh is running.
            if (this.scannerManager.IsTopologyReady && this.isConfigurationViewActive && !this.isTopologyLoaded && !this.refreshActive)
            {
                this.isTopologyLoaded = true;
                this.OnlineDeviceListVm.SetDeviceList(this.topologyManager.OnlineTopology.DeviceCollection);
                this.OnlineDeviceListVm.IsReadOnly = true;
                this.eventAggregator.GetEvent<ConfigurationOnlineTopologyEvent>().Publish(this.topologyManager.OnlineTopology);
            }
        }
        private void ShowHelp(object param)
        {
            // The parameter is ignored, and the same configuration help page is always requested.
            eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs("CoreModules\\Help\\ohConfigurationMode.html"));
        }

        private void NetworkAdapterSet(bool isAdapterSet)
        {
            // This is the callback given with CheckNetworkAdapterEvent. If no adapter gets set,
            // the workspace region moves to the snapshot workspace. If one is set, nothing happens
            // here.
            if (!isAdapterSet)
            {
                this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, @"SnapshotWorkspace");
            }
        }

        #endregion Methods
    }
}
