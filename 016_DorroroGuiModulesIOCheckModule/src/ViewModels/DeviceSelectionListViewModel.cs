/*
 * Backs the I/O check device selection screen. It keeps a grouped and sorted view of the online
 * topology's devices. The view shows only devices that have I/O check available and are not being
 * refreshed. It tracks the selected device and the splitter layout, and it sends the chosen device
 * to the I/O check through the event aggregator. Setup waits until the topology manager has an
 * online topology, then hooks collection and per-device events through weak event managers, and
 * scanner, topology, collection and device events are marshalled to the dispatcher captured at
 * construction. Navigation callbacks attach and detach search, toolbar and refresh wiring each
 * time the view is entered or left.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Static;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.EventLogging;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Common.WpfControls.Controls;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.IOCheckModule.Properties;
using Velteza.Common.Base;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Services;
using Velteza.Scanner.Common.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Controls;

namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    public partial class DeviceSelectionListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDataGridManager dataGridManager;
        private readonly ITopologyManager topologyManager;
        private readonly INetworkScannerManager scannerManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly IRegionManager regionManager;
        private readonly ICommunicationManager communicationManager;
        private readonly IDialogService dialogService;
        private readonly ISyncDialogManager syncDialogManager;
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly IGsdmlManager gsdmlManager;
        private readonly INetworkCoreManager networkCoreManager;
        /// <summary>
        /// Dispatcher of the thread that builds the view model. The handlers for scanner, topology,
        /// collection and device events run their UI work through its synchronous Invoke.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly IDcpSetNetworkParametersManager dcpSetManager;
        private readonly IStatisticsManager statisticsManager;
        private ICollectionView devices;
        private IDevice selectedDevice;
        private RelayCommand loadIOCheckCommand;
        private RelayPrmCommand<IDevice> indicateDeviceCommand;
        private bool isRightSplitterEnabled;
        private bool isRightSideVisible;
        private GridLength deviceListWidth;
        private GridLength contentWidth;
        private DeviceListViewModel deviceListVm;
        /// <summary>
        /// The value itself means nothing. This class only ever flips it, so that each flip raises
        /// a change notification that makes bindings re-evaluate availability.
        /// </summary>
        private bool ioCheckAvailabilityTrigger;
        /// <summary>
        /// Written only by LoadSnapshotTopology, which also points Devices at this topology's
        /// device collection.
        /// </summary>
        private Topology snapshotTopology;
        private SplitterState deviceListState;
        private IEnumerable<ISearchable> searchResults;
        private IDeviceIndicationManager deviceIndicationManager;
        private bool areIoCheckDevicesAvailable;
        private bool isRefreshed;
        private RelayCommand updateDeviceCommand;
        private double mainGridWidth;
        private double mainGridHeight;
        private readonly IContainerProvider container;
        
       
        /// <summary>
        /// If the online topology already exists, Initialize runs at once. Otherwise it waits until
        /// the topology manager reports a change of OnlineTopology. The scanner status handler is
        /// attached in both cases.
        /// </summary>
        public DeviceSelectionListViewModel(IContainerProvider container,
                                            ITopologyManager topologyManager,
                                            IEventAggregator eventAggregator,
                                            IRegionManager regionManager,
                                            INetworkScannerManager scannerManager,                                            
                                            IMessageBoxService messageBoxService,
                                            ICommunicationManager communicationManager,
                                            IDialogService dialogService,      
                                            IDataGridManager dataGridManager,
                                            IDeviceIndicationManager deviceIndicationManager, 
                                            ISyncDialogManager syncDialogManager,
                                            INetworkAdaptersManager adaptersManager,
                                            IGsdmlManager gsdmlManager,
                                            INetworkCoreManager networkCoreManager,
                                            IDcpSetNetworkParametersManager dcpSetManager,
                                            IStatisticsManager statisticsManager)
        {
            this.container = container;
            this.dataGridManager = dataGridManager;
            // Must be captured here, on the creating thread, because the handlers later call
            // Invoke on it from whichever thread raises their event.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.topologyManager = topologyManager;
            this.scannerManager = scannerManager;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.messageBoxService = messageBoxService;
            this.communicationManager = communicationManager;
            this.dialogService = dialogService;
            this.deviceIndicationManager = deviceIndicationManager;
            this.syncDialogManager = syncDialogManager;
            this.adaptersManager = adaptersManager;
            this.gsdmlManager = gsdmlManager;
            this.networkCoreManager = networkCoreManager;
            this.dcpSetManager = dcpSetManager;
            this.statisticsManager = statisticsManager;

            if (topologyManager.OnlineTopology != null)
            {
                Initialize();
            }
            else
            {
                // This weak subscription is never removed, so once attached, every later change of
                // OnlineTopology runs Initialize again.
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                    (INotifyPropertyChanged)topologyManager, "PropertyChanged", TopologyManager_PropertyChanged);
            }

            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(
                scannerManager, "StatusChanged", ScannerManager_StatusChanged);
            this.statisticsManager = statisticsManager;
        }

        private void ScannerManager_StatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            dispatcher.Invoke(
                () =>
                {
                    
                    // Flipping the trigger gives one change notification for every status change,
                    // whatever the new state is.
                    IOCheckAvailabilityTrigger = !IOCheckAvailabilityTrigger;
                    // ReadDetails and Idle clear the refreshed flag and re-run the filter, so
                    // devices whose state changed during the scan appear or disappear.
                    // RefreshDevices expects Devices to have been created by Initialize.
                    if (e.State == DorroroState.ReadDetails || e.State == DorroroState.Idle )
                    {
                        IsRefreshed = false;
                        RefreshDevices();
                    }
                });

        }

         private void TopologyManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITopologyManager.OnlineTopology))
            {
                // Invoke blocks the raising thread until Initialize has rebuilt the device list
                // view model and the collection view for the new topology.
                dispatcher.Invoke(Initialize);
            }
        }



        public IEnumerable<ISearchable> SearchResults
        {
            get => searchResults;
            set
            {
                searchResults = value;
                OnPropertyChanged(nameof(SearchResults));
            }
        }
        public RelayCommand LoadIOCheckCommand
        {
                get => loadIOCheckCommand;
                set
                {
                 loadIOCheckCommand = value;
                 OnPropertyChanged(nameof(LoadIOCheckCommand));
                }
        }

        public RelayCommand UpdateDeviceCommand
        {
            get
            {
                // Created on first read. UpdateDevice ignores the command parameter.
                updateDeviceCommand = updateDeviceCommand ?? new RelayCommand(UpdateDevice);
                return updateDeviceCommand;
            }
        }

        private void UpdateDevice(object obj)
        {
            topologyManager.UpdateGsdmlOnlineTopology();
        }
      

        public ICollectionView Devices
        {
            get => devices;
            set
            {
                devices = value;
                OnPropertyChanged(nameof(Devices));
            }
        }
        
        public IDevice SelectedDevice
        {
            get => selectedDevice;
            set
            {
                // The field is written before the side effects, so that SelectDeviceInDeviceList
                // and IsRightSideVisible read the new selection.
                selectedDevice = value;
                // Blocks the calling thread, normally the UI thread, for 100 ms before the
                // previous device indication is stopped.
                System.Threading.Thread.Sleep(100);
                deviceIndicationManager.StopIndicatePreviousDevice();
                SelectDeviceInDeviceList();
                // The setter ignores the assigned true; visibility follows whether the new
                // selection is null, so clearing the selection hides the right side.
                IsRightSideVisible = true;
                OnPropertyChanged(nameof(SelectedDevice));
            }
        }

        public bool IsRefreshed
        {
            get => isRefreshed;
            set
            {
                isRefreshed = value;
                OnPropertyChanged(nameof(IsRefreshed));
            }
        }

        public bool AreIoCheckDevicesAvailable
        {
            get => areIoCheckDevicesAvailable;
            set
            {
                areIoCheckDevicesAvailable = value;
                OnPropertyChanged(nameof(AreIoCheckDevicesAvailable));
            }
        }

        public bool IsRightSideVisible
        {
            get => isRightSideVisible;
            set
            {
                // The assigned value is ignored. A non-null SelectedDevice gives true with
                // SplitterEnabled, and null gives false with IsRightVisible. For example,
                // assigning true while nothing is selected stores false.
                if(SelectedDevice != null)
                {
                    isRightSideVisible = true;
                    DeviceListState = SplitterState.SplitterEnabled;
                }
                else
                {
                    isRightSideVisible = false;
                    DeviceListState = SplitterState.IsRightVisible;
                }
                OnPropertyChanged(nameof(IsRightSideVisible));
            }
        }

       

        public double MainGridWidth
        {
            get => mainGridWidth;
            set
            {
                mainGridWidth = value;                
                OnPropertyChanged(nameof(MainGridWidth));
            }
        }

        public double MainGridHeight
        {
            get => mainGridHeight;
            set
            {
                mainGridHeight = value;
                OnPropertyChanged(nameof(MainGridHeight));
            }
        }

        public SplitterState DeviceListState
        {
            get => deviceListState;
            set
            {
                // The check compares against the requested value. With no selection, a request for
                // SplitterEnabled passes the check, is replaced at once by IsRightVisible, and
                // still raises a notification.
                if (deviceListState != value)
                {
                    deviceListState = value;
                    if(SelectedDevice == null)
                    {
                        deviceListState = SplitterState.IsRightVisible;
                    }
                    OnPropertyChanged(nameof(DeviceListState));
                }
            }
        }

        public bool IsRightSplitterEnabled
        {
            get => isRightSplitterEnabled;
            set
            {
                isRightSplitterEnabled = value;
                OnPropertyChanged(nameof(IsRightSplitterEnabled));
            }
        }

        public DeviceListViewModel DeviceListVm
        {
            get => deviceListVm;
            set
            {
                deviceListVm = value;
                OnPropertyChanged(nameof(DeviceListVm));
            }
        }

        public GridLength DeviceListWidth
        {
            get => deviceListWidth;
            set
            {               
                // Pixel widths are clamped to the range 0 to MainGridWidth - 10. With
                // MainGridWidth 800, a request of 900 becomes 790 and -5 becomes 0. While
                // MainGridWidth is still 0 the upper bound is -10, so every pixel width becomes 0.
                // Star and Auto widths pass through unchanged.
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    double max = MainGridWidth - 10;
                    deviceListWidth = new GridLength(Math.Max(0,
                        Math.Min(value.Value, max)), GridUnitType.Pixel);
                }
                else
                {
                    deviceListWidth = value;
                }
                OnPropertyChanged(nameof(DeviceListWidth));
            }
        }

        public GridLength ContentWidth
        {
            get => contentWidth;
            set
            {
                contentWidth = value;
                OnPropertyChanged(nameof(ContentWidth));
            }
        }

        public bool IOCheckAvailabilityTrigger
        {
            get => ioCheckAvailabilityTrigger;
            set
            {
                ioCheckAvailabilityTrigger = value;
                OnPropertyChanged(nameof(IOCheckAvailabilityTrigger));
            }
        }

        /// <summary>
        /// Filter for the collection view. It accepts only devices with I/O check available whose
        /// RunState lacks IsCurrentlyRefreshed. Each accepted device also sets
        /// AreIoCheckDevicesAvailable to true. The filter never sets it back to false;
        /// IsIoCheckAvailableForAnyDevice does the full recount.
        /// </summary>
        private bool DeviceFilter(object item)
        {
            if (item is IDevice device && device.IsIOCheckAvailable && !device.RunState.HasFlag(DeviceTopologyState.IsCurrentlyRefreshed))
            {
                AreIoCheckDevicesAvailable = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same test as DeviceFilter across the whole online topology, without side
        /// effects. It needs a non-null OnlineTopology.
        /// </summary>
        private bool IsIoCheckAvailableForAnyDevice()
        {
            return topologyManager.OnlineTopology.DeviceCollection.Any(p => p.IsIOCheckAvailable && !
                                                                       p.RunState.HasFlag(DeviceTopologyState.IsCurrentlyRefreshed));
        }

        /// <summary>
        /// Only the two properties that the filter reads trigger a recount of availability. The
        /// collection view itself is not refreshed here.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDevice.IsIOCheckAvailable) ||
                e.PropertyName == nameof(IDevice.RunState))
            {
                dispatcher.Invoke(() =>
                {
                    AreIoCheckDevicesAvailable = IsIoCheckAvailableForAnyDevice();
                });
            }
        }

        public RelayPrmCommand<IDevice> IndicateDeviceCommand
        {
            get => indicateDeviceCommand;
            set
            {
                indicateDeviceCommand = value;
                OnPropertyChanged(nameof(IndicateDeviceCommand));
            }
        }

        /// <summary>
        /// Runs on the dispatcher for each change of the online device collection. The search box
        /// first receives the full current device list under the key IoTest, not only the devices
        /// that pass the filter.
        /// </summary>
        private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dispatcher.Invoke(() =>
            {
                List<IDevice> devicesToSearch = topologyManager.OnlineTopology.DeviceCollection?.ToList() ?? new List<IDevice>();
                eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("IoTest", devicesToSearch.ToList<ISearchable>(), DataGridIds.DeviceList));

                // A reset clears the selection both here and in the device list view model.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    IsRightSideVisible = false;

                    SelectedDevice = null;
                    DeviceListVm.SelectedDevice = null;                    
                }

                // Removed devices lose their property handler. If one of them was selected, the
                // selection is cleared in both view models, which also hides the right side.
                if (e.OldItems != null)
                {
                    foreach (IDevice device in e.OldItems)
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                            (INotifyPropertyChanged)device, "PropertyChanged", Device_PropertyChanged);

                        if (SelectedDevice == device)
                        {
                            SelectedDevice = null;
                            DeviceListVm.SelectedDevice = null;
                        }
                    }
                }

                // An added device gets a property handler only if it passes the filter at the
                // moment it is added. A device that fails the filter then is not watched for later
                // changes.
                if (e.NewItems != null)
                {
                    foreach (IDevice device in e.NewItems)
                    {
                        if (DeviceFilter(device))
                        {
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                                (INotifyPropertyChanged)device, "PropertyChanged", Device_PropertyChanged);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the view over the online topology if it has lost its source, then re-runs
        /// filter, grouping and sort. Devices must be non-null when this is called.
        /// </summary>
        private void RefreshDevices()
        {
            if (Devices.SourceCollection == null)
            {
                CreateOnlineTopologyCollectionView();
            }

            Devices.Refresh();
        }

        private void IndicateDevice(IDevice device)
        {
            // The usage counter is incremented even when device is null. Indication starts only
            // for a non-null device.
            statisticsManager.IncrementStatisticsRecord("IoCheck_DeviceSelection_ContextMenu_IndicateDevice");

            if (device != null)
            {
                deviceIndicationManager.StartIndicateDevice(device);
            }
        }

  

        /// <summary>
        /// Can run several times, at construction and on each OnlineTopology change. Each run
        /// replaces DeviceListVm and the collection view. Removing a handler before adding it, and
        /// unsubscribing before subscribing, keeps repeated runs from registering the same handler
        /// twice.
        /// </summary>
        private void Initialize()
        {
            // With no selection these two setters leave the right side hidden. With a selection,
            // the IsRightSideVisible setter keeps it shown.
            IsRightSideVisible = false;          
            DeviceListState = SplitterState.IsRightVisible;

            DeviceListVm = new DeviceListViewModel(container, eventAggregator, 
                regionManager, messageBoxService, communicationManager,
                dataGridManager, deviceIndicationManager,
                networkCoreManager, dcpSetManager, scannerManager)
            {
                IsAllExpanded = true
            };

            // OnlineTopology can be null when this runs from a property change. In that case only
            // the indicate command is created.
            if (topologyManager.OnlineTopology != null)
            {
                // Only devices that pass the filter now get a property handler. The filter calls
                // also set availability, which the next line then recounts in full.
                foreach (IDevice device in topologyManager.OnlineTopology.DeviceCollection)
                {
                    if (DeviceFilter(device))
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                            (INotifyPropertyChanged)device, "PropertyChanged", Device_PropertyChanged);
                    }
                }

                AreIoCheckDevicesAvailable = IsIoCheckAvailableForAnyDevice();
            
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(
                    (INotifyCollectionChanged)topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(
                    (INotifyCollectionChanged)topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                // The device list view model and this view share the same device collection
                // instance.
                DeviceListVm.SetDeviceList(topologyManager.OnlineTopology.DeviceCollection);
                CreateOnlineTopologyCollectionView();
                // LoadIOCheck serves both this command and SelectDeviceEvent; the parameter is
                // ignored in both cases.
                LoadIOCheckCommand = new RelayCommand(LoadIOCheck);
           
                eventAggregator.GetEvent<SelectDeviceEvent>()
                    .Unsubscribe(LoadIOCheck);
                eventAggregator.GetEvent<SelectDeviceEvent>()
                    .Subscribe(LoadIOCheck);

                // SubscribeIoCheckEvent carries a flag that turns the highlight subscriptions on
                // or off.
                eventAggregator.GetEvent<SubscribeIoCheckEvent>()
                    .Unsubscribe(SubscribeEvents);
                eventAggregator.GetEvent<SubscribeIoCheckEvent>()
                    .Subscribe(SubscribeEvents);
            }
          

            // Created whether or not a topology exists, so the indicate command is set after any
            // Initialize run.
            IndicateDeviceCommand = new RelayPrmCommand<IDevice>(IndicateDevice);
        }

        /// <summary>
        /// The flag comes from SubscribeIoCheckEvent. True wires topology highlighting to the
        /// selection, lets the device list view model subscribe, and re-highlights the current
        /// selection in the list. False undoes both subscriptions.
        /// </summary>
        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>()
                    .Subscribe(SelectDevice);

                DeviceListVm.SubscribeEvents();

                SelectDeviceInDeviceList();

                // True only while a scan is running and its topology is not yet ready.
                IsRefreshed = scannerManager.IsScanning && !scannerManager.IsTopologyReady;
                
            }
            else
            {
                eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>()
                    .Unsubscribe(SelectDevice);

                DeviceListVm.UnsubscribeEvents();
            }
        }

        /// <summary>
        /// A device highlighted in the topology becomes the selected device of the list.
        /// </summary>
        private void SelectDevice(IDevice device)
        {
            SelectedDevice = device;
        }

        /// <summary>
        /// Publishes nothing when no device is selected.
        /// </summary>
        private void SelectDeviceInDeviceList()
        {
            if (SelectedDevice != null)
            {      
                eventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>()
                    .Publish(SelectedDevice);
            }
        }

        /// <summary>
        /// The counter is incremented before the check, so rejected attempts are counted too. A
        /// missing selection, or a selected device still being refreshed, shows a warning.
        /// Otherwise the device is published to the I/O check.
        /// </summary>
        private void LoadIOCheck(object parameter)
        {
            statisticsManager.IncrementStatisticsRecord("IoCheck_DeviceSelection_ContextMenuAndDoubleClick_LoadIoTest");

            if (SelectedDevice == null ||
                 SelectedDevice.RunState.HasFlag(DeviceTopologyState.IsCurrentlyRefreshed))
            {
                string title = Resources.Msg_IOCheckModule_ViewModels_DeviceSelectionList_SelectDeviceTitle;
                string message = Resources.Msg_IOCheckModule_ViewModels_DeviceSelectionList_SelectDeviceMsg;

                messageBoxService.ShowWarning(
                    title,
                    message);

                return;
            }

            eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(SelectedDevice);
        }

        /// <summary>
        /// A null topology leaves the current view untouched. Otherwise Devices becomes a view over
        /// the snapshot's devices with the same filter, grouping and sort as the online view.
        /// </summary>
        private void LoadSnapshotTopology(Topology topology)
        {
            if (topology != null)
            {
                snapshotTopology = topology;
                var cvs = new CollectionViewSource {Source = snapshotTopology.DeviceCollection};
                CreateDeviceCollectionView(cvs);
            }
        }
        /// <summary>
        /// Needs a non-null OnlineTopology.
        /// </summary>
        private void CreateOnlineTopologyCollectionView()
        {
          
            var cvs = new CollectionViewSource { Source = topologyManager.OnlineTopology.DeviceCollection };
            CreateDeviceCollectionView(cvs);
        }

        /// <summary>
        /// Setting Devices raises a notification so bindings switch to the new view. The view gets
        /// one grouping by DeviceID and one descending sort by DeviceName.
        /// </summary>
        private void CreateDeviceCollectionView(CollectionViewSource cvs)
        {
            Devices = cvs.View;
            Devices.Filter = DeviceFilter;
            Devices.GroupDescriptions.Add(new PropertyGroupDescription(nameof(IDevice.DeviceID)));
            Devices.SortDescriptions.Add(new SortDescription(nameof(IDevice.DeviceName), ListSortDirection.Descending));
        }

        #region INavigationAware

        /// <summary>
        /// Always true, so Prism reuses this instance for every navigation to the view rather than
        /// creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Undoes what OnNavigatedTo attaches. It stops indication, unsubscribes from search
        /// results and refresh, and publishes a search event with only the IoTest key and no device
        /// list. It then switches the navigation toggle off and puts the empty control into the
        /// search region.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            deviceIndicationManager.StopIndicatePreviousDevice();
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(SetSearchResults);
            eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("IoTest"));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleIOCheckSelection", false));
            regionManager.RequestNavigate(MainWindowRegions.SearchRegion, "EmptySearchBoxAreaControl");
            eventAggregator.GetEvent<RefreshEvent>().Unsubscribe(Refresh);
        }

        /// <summary>
        /// Runs each time the view is shown. It switches the toggle on, loads the toolbar and
        /// search box, and re-checks availability and the selection against the current topology.
        /// It then re-attaches collection tracking and re-runs the filter.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleIOCheckSelection", true));
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
            regionManager.RequestNavigate(MainWindowRegions.SearchRegion, "SearchBoxControl");
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(SetSearchResults);

            // Forces bindings to re-evaluate availability on every arrival.
            IOCheckAvailabilityTrigger = !IOCheckAvailabilityTrigger;

            // With no selection, this re-applies the hidden right side.
            if (SelectedDevice == null)
            {
                IsRightSideVisible = false;
            }

            // False when there is no topology, because the short circuit skips the recount that
            // needs one.
            AreIoCheckDevicesAvailable = topologyManager.OnlineTopology != null && IsIoCheckAvailableForAnyDevice();

            // A selected device that has since left the collection is dropped. Clearing it also
            // hides the right side through the SelectedDevice setter.
            if (topologyManager.OnlineTopology != null && SelectedDevice != null && 
                !topologyManager.OnlineTopology.DeviceCollection.Contains(SelectedDevice))
            {
                SelectedDevice = null;
            }

            if (topologyManager.OnlineTopology != null)
            {
                // Removing before adding keeps repeated navigations from attaching the handler
                // more than once.
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(
                    (INotifyCollectionChanged)topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(
                    (INotifyCollectionChanged)topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(topologyManager.OnlineTopology.DeviceCollection);

                // Gives the search box the full device list, the same way the collection change
                // handler does.
                List<IDevice> devicesToSearch = topologyManager.OnlineTopology.DeviceCollection?.ToList() ?? new List<IDevice>();
                eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("IoTest", devicesToSearch.ToList<ISearchable>(), DataGridIds.DeviceList));
            }

            // Subscribed on each arrival and unsubscribed on each departure in OnNavigatedFrom.
            eventAggregator.GetEvent<RefreshEvent>().Subscribe(Refresh);
            // Devices stays null until Initialize has run with a topology.
            if (Devices != null)
            {
                RefreshDevices();
            }
        }

        #endregion

        private void SetSearchResults(ShowSearchResultsEventArgs args)
        {
            SearchResults = args.SearchResults;
        }
        

        /// <summary>
        /// With no adapter selected, it asks for one and passes NetworkAdapterSet as the callback
        /// that receives the outcome. Otherwise it goes on as if an adapter had just been set.
        /// </summary>
        private void Refresh(object obj)
        {
            if (!adaptersManager.IsAdapterSelected)
            {
                eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(NetworkAdapterSet);
            }
            else
            {
                NetworkAdapterSet(true);
            }
        }

        private void NetworkAdapterSet(bool adapterSet)
        {
            // False does nothing. True clears the selection, which hides the right side, and then
            // rescans synchronously.
            if (adapterSet)
            {
                SelectedDevice = null;
             var result = syncDialogManager.RefreshScanner();
                // A successful rescan stores its returned flag. A failed one stores false.
                IsRefreshed = result.IsSuccess ? result.Value : false; 
            }
        }
    }
}
