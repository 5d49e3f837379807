/*
 * Backs a WPF device list: it keeps a filtered view over a device collection that refreshes after
 * changes settle, tracks the selected device and interface, and lets the user change a device's
 * name or IP settings through DCP set requests. Selection flows through the SelectedDevice setter,
 * which publishes the selection, loads the editable configuration, can highlight the device in the
 * topology and resizes the list and details rows. Other views drive it through Prism events wired
 * in SubscribeEvents, and it answers with events of its own. CopyDeviceConfiguration takes a
 * snapshot that the set-name and set-IP commands send, and the set manager's callbacks run dialogs
 * and follow-up events on the dispatcher captured at construction.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Domain;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Dialogs.ViewModels;
using Dorroro.Gui.Common.Dialogs.Views;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Properties;
using Dorroro.Gui.Common.Regions;
using Velteza.Common.ViewModels;
using Velteza.Network.Communication.PacketCommunication.Builders;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Velteza.UI.Common.Services.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class DeviceListViewModel : ViewModelBase, INavigationAware
    {
        #region PrivateProperty

        private IDataGridManager dataGridManager;
        private IEventAggregator eventAggregator;

        private readonly IRegionManager regionManager;

        /// <summary>
        /// Dispatcher of the thread that built this view model. Handlers and DCP callbacks run UI
        /// work on it, and Invoke blocks the calling thread until that work is done.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private IDevice selectedDevice;

        private ObservableCollection<IDevice> selectedDevices;

        /// <summary>
        /// While false, setting SelectedDevice does not publish HighlightDeviceInTopologyEvent.
        /// SelectDevice and SetSearchResults clear it for a short time so that a selection coming
        /// from outside is not sent back.
        /// </summary>
        private bool isHighlightUnlocked;

        private ICollectionView devices;

        /// <summary>
        /// Source collection behind Devices. SelectDevice and ReadArDataRecords read it directly,
        /// so they also see items the view filter hides.
        /// </summary>
        private SerializableCollection<IDevice> deviceCollection;

        private IMessageBoxService messageBoxService;

        /// <summary>
        /// Device handed to the IO-Check workspace. ShowIOCheck stores it, and SendDevice publishes
        /// it once navigation completes.
        /// </summary>
        private IDevice device;

        private IEnumerable<ISearchable> searchResults;

        private bool isAllExpanded;

        /// <summary>
        /// Editable values bound to the UI. SetSelectedDeviceParameters fills it from the selected
        /// device or interface, and UpdateDeviceConfig refreshes it from the selected device.
        /// </summary>
        private DeviceListConfigurationViewModel deviceConfiguration;

        private readonly IDcpSetNetworkParametersManager dcpSetManager;

        private IDcpSetRequestParameters dcpSetParameters;

        private ImRecordsViewModel imRecords;

        private RelayCommand setDeviceNameCommand;
        private RelayCommand setDeviceIpAddressCommand;
        private RelayCommand loadDiagnosticBufferCommand;
        private RelayCommand discardChangesCommand;

        private GridLength detailsSplitterHeight;

        private Topology topology;

        private bool isReadOnly;
        private bool indexTrigger;
        /// <summary>
        /// Cleared when the user answers Yes with the checkbox ticked in the IP dialog, after which
        /// SetIpConfirmation answers yes without asking. showDeviceNameWarning follows the same
        /// rule for renaming.
        /// </summary>
        private bool showIpWarning;
        private bool showDeviceNameWarning;
        private bool isImDataInDetailVisible;
        private readonly ICommunicationManager communicationManager;
        private readonly INetworkCoreManager networkCoreManager;
        private FailureType diagBufferState;
        private bool isScrollUnlocked;
        private IPnInterface selectedInterface;
        private bool isDeviceReadOnly;
        
        private DeviceListColorType deviceListType;
        /// <summary>
        /// Debounce timer of one second. Each collection change restarts it, and only its Elapsed
        /// handler refreshes the view.
        /// </summary>
        private readonly Timer refreshTimer;
        private GridLength detailsExpanderHeight;
        private GridLength deviceListHeight;

        /// <summary>
        /// Heights last written from outside UpdateDeviceListGridSizes. They come back when the
        /// details row is shown again.
        /// </summary>
        private GridLength deviceListUserHeight;
        private GridLength detailsExpanderUserHeight;
        private bool areDetailsExpanded;
        /// <summary>
        /// True only while UpdateDeviceListGridSizes assigns sizes, so the height setters can tell
        /// its writes from other writes.
        /// </summary>
        private bool updatingDeviceListGrid;
        private bool deviceListHeightUpdated;
        private readonly IDeviceIndicationManager deviceIndicationManager;

        private string expression;
        private bool showOnlineDiagInfo;
        
        private bool areDeviceDetailsVisible;

        private DeviceDetailsViewModel deviceDetailsVm;

        #endregion

        private readonly INetworkScannerManager networkScannerManager;
        private IContainerProvider container;
        /// <summary>
        /// Snapshot taken by CopyDeviceConfiguration. SetDeviceName and SetIPConfiguration send
        /// this copy and do nothing while it is null.
        /// </summary>
        private DeviceListConfigurationViewModel deviceConfigurationCopy;
        public DeviceDetailsViewModel DeviceDetailsVm
        {
            get => deviceDetailsVm;
            set
            {
                deviceDetailsVm = value;
                OnPropertyChanged(nameof(DeviceDetailsVm));
            }
        }

        public bool ShowOnlineDiagInfo
        {
            get => showOnlineDiagInfo;
            set
            {
                showOnlineDiagInfo = value;
                OnPropertyChanged(nameof(ShowOnlineDiagInfo));
            }
        }

        public IDataGridManager DataGridManager
        {
            get => dataGridManager;
            set
            {
                dataGridManager = value;
                OnPropertyChanged(nameof(DataGridManager));
            }
        }

        public DeviceListColorType DeviceListType
        {
            get => deviceListType;
            set
            {
                deviceListType = value;
                OnPropertyChanged(nameof(DeviceListType));
            }
        }

        public IEventAggregator EventAggregator
        {
            get => eventAggregator;
            set
            {
                eventAggregator = value;
                OnPropertyChanged(nameof(EventAggregator));
            }
        }

        public IMessageBoxService MessageBoxService
        {
            get => messageBoxService;
            set
            {
                messageBoxService = value;
                OnPropertyChanged(nameof(MessageBoxService));
            }
        }

        public IDevice SelectedDevice
        {
            get => selectedDevice;
            set
            {
                selectedDevice = value;
                // Clearing the selection collapses the details row; the AreDetailsExpanded setter
                // recomputes the grid sizes as it does so.
                if (AreDetailsExpanded && value == null)
                {
                    AreDetailsExpanded = false;
                }

                // DeviceDetailsVm follows the selection only while device details are visible.
                if (AreDeviceDetailsVisible)
                {
                    DeviceDetailsVm.SelectedDevice = selectedDevice;
                }

                // Published before the configuration and layout updates, with this list's
                // DeviceDetailsKey and the current SelectedDevices.
                eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Publish(new ChangeSelectedDeviceEventArgs(DeviceDetailsKey,
                                                                                                                SelectedDevice,
                                                                                                                SelectedDevices));

                // Loads the name and IP settings of the device into DeviceConfiguration. A null
                // device leaves the previous values in place.
                SetSelectedDeviceParameters(selectedDevice);

                // IsHighlightUnlocked is false while SelectDevice or SetSearchResults change the
                // selection, so those changes are not published to the topology.
                if (IsHighlightUnlocked)
                {
                    HighlightDevice();
                }

                // Runs on every selection, because the splitter and the details row appear only
                // when details are expanded and a device is selected.
                UpdateDeviceListGridSizes();
                // With a null selection, ImRecords and SelectedInterface keep their old values.
                // GetDeviceControl ignores the old interface because it needs a selected device
                // that contains it.
                if (selectedDevice != null)
                {
                    // A device with more than one interface is read-only, as is any device while
                    // the list is read-only. For example, two interfaces give true even when
                    // IsReadOnly is false.
                    IsDeviceReadOnly = selectedDevice.Interfaces.Count > 1 || IsReadOnly;
                    ImRecords.Data.Device = selectedDevice;
                    if (selectedDevice.Interfaces.Count > 1)
                    {
                        // Takes the first connected interface, or null if none is connected. The
                        // SelectedInterface setter then overwrites DeviceConfiguration with that
                        // interface's values.
                        SelectedInterface = selectedDevice.Interfaces.FirstOrDefault(p => p.IsConnected);
                    }
                    else
                    {
                        // A device with a single interface has no interface selection, so
                        // GetDeviceControl falls back to the device itself.
                        SelectedInterface = null;
                    }
                }
                OnPropertyChanged(nameof(SelectedDevice));
            }
        }

        /// <summary>
        /// Handler of UpdateDeviceConfigurationEvent, which Initialize subscribes and
        /// SetNetworkParametersFinished publishes. It copies the selected device's name, IP, mask
        /// and gateway into DeviceConfiguration, but not while a network scan is running.
        /// </summary>
        private void UpdateDeviceConfig()
        {
            if (!networkScannerManager.IsScanning)
            {
                var device = SelectedDevice;
                if (device != null)
                {
                    deviceConfiguration.DeviceName = device.NameOfStation;
                    deviceConfiguration.IpAddress = device.IpAddress;
                    deviceConfiguration.NetworkMask = device.NetworkMask;
                    deviceConfiguration.GatewayIpAddress = device.GatewayIp;
                }
            }
        }

        /// <summary>
        /// Reads every public property of IMData by reflection and returns true if any of them
        /// holds a non-empty string. Non-string properties become null through the as-cast and
        /// never count. A record whose strings are all null or empty gives false, and a single
        /// non-empty string gives true.
        /// </summary>
        private bool ImRecordContainsData(IMData iMData)
        {
            var properties = typeof(IMData).GetProperties();
            var containsData = false;
            foreach (var property in properties)
            {
                var val = property.GetValue(iMData) as string;
                if (!string.IsNullOrEmpty(val))
                {
                    containsData = true;
                }
            }

            return containsData;
        }
        public IPnInterface SelectedInterface
        {
            get => selectedInterface;
            set
            {
                // Reacts only to a real change. Setting null skips SetSelectedDeviceParameters, so
                // DeviceConfiguration keeps the last loaded values.
                if (selectedInterface != value)
                {
                    selectedInterface = value;
                    SetSelectedDeviceParameters(selectedInterface);
                    OnPropertyChanged(nameof(SelectedInterface));
                }
            }
        }

        public GridLength DetailsExpanderHeight
        {
            get => detailsExpanderHeight;
            set
            {
                detailsExpanderHeight = value;
                // Writes made by UpdateDeviceListGridSizes are skipped here. Any other write, such
                // as one from a view binding, is stored as the user's size and switches the
                // expanded layout to stored sizes.
                if (!updatingDeviceListGrid)
                {
                    deviceListHeightUpdated = true;
                    detailsExpanderUserHeight = detailsExpanderHeight;
                }
                OnPropertyChanged(nameof(DetailsExpanderHeight));
            }
        }

        public GridLength DeviceListHeight
        {
            get => deviceListHeight;
            set
            {
                deviceListHeight = value;
                // Same rule as DetailsExpanderHeight: only writes from outside
                // UpdateDeviceListGridSizes become the stored user height.
                if (!updatingDeviceListGrid)
                {
                    deviceListHeightUpdated = true;
                    deviceListUserHeight = deviceListHeight;
                    
                }
                
                OnPropertyChanged(nameof(DeviceListHeight));
            }
        }

        public GridLength DetailsSplitterHeight
        {
            get => detailsSplitterHeight;
            set
            {
                detailsSplitterHeight = value;
                OnPropertyChanged(nameof(DetailsSplitterHeight));
            }
        }

        public bool IsHighlightUnlocked
        {
            get => isHighlightUnlocked;
            set
            {
                isHighlightUnlocked = value;
                OnPropertyChanged(nameof(IsHighlightUnlocked));
            }
        }

        public bool IsImDataInDetailVisible
        {
            get => isImDataInDetailVisible;
            set
            {
                isImDataInDetailVisible = value;
                OnPropertyChanged(nameof(IsImDataInDetailVisible));
            }
        }

        public bool IsScrollUnlocked
        {
            get => isScrollUnlocked;
            set
            {
                isScrollUnlocked = value;
                OnPropertyChanged(nameof(IsScrollUnlocked));
            }
        }

        public FailureType DiagBufferState
        {
            get => diagBufferState;
            set
            {
                diagBufferState = value;
                OnPropertyChanged(nameof(DiagBufferState));
            }
        }


        public ObservableCollection<IDevice> SelectedDevices
        {
            get => selectedDevices;
            set
            {
                selectedDevices = value;
                // DeviceDetailsVm must exist before the first assignment. The constructor resolves
                // it before Initialize sets this property.
                DeviceDetailsVm.SelectedDevices = selectedDevices;
                OnPropertyChanged(nameof(SelectedDevices));
            }
        }

        public Topology Topology
        {
            get => topology;
            set
            {
                if (topology != value)
                {
                    topology = value;
                    OnPropertyChanged(nameof(Topology));
                }
            }
        }

        public ICollectionView Devices
        {
            get => devices;
            set
            {
                if (devices != value)
                {
                    devices = value;
                    OnPropertyChanged(nameof(Devices));
                }
            }
        }
        
        public string Expression
        {
            get => expression;
            set
            {
                expression = value;
                OnPropertyChanged(nameof(Expression));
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

        public bool AreDetailsExpanded 
        {
            get => areDetailsExpanded;
            set
            {
                areDetailsExpanded = value;
                // Expanding changes the layout only when a device is selected;
                // UpdateDeviceListGridSizes checks both values.
                UpdateDeviceListGridSizes();
                OnPropertyChanged(nameof(AreDetailsExpanded));
            }
        }

        public bool IsAllExpanded
        {
            get => isAllExpanded;
            set
            {
                isAllExpanded = value;
                // One flag drives both this list's details row and the sections in
                // DeviceDetailsVm.
                AreDetailsExpanded = isAllExpanded;
                DeviceDetailsVm.IsAllExpanded = isAllExpanded;

                OnPropertyChanged(nameof(IsAllExpanded));
            }
        }

        public bool AreDeviceDetailsVisible
        {
            get => areDeviceDetailsVisible;
            set
            {
                areDeviceDetailsVisible = value;
                OnPropertyChanged(nameof(AreDeviceDetailsVisible));
            }
        }

        public DeviceListConfigurationViewModel DeviceConfiguration
        {
            get => deviceConfiguration;
            set
            {
                deviceConfiguration = value;
                OnPropertyChanged(nameof(DeviceConfiguration));
            }
        }
        
        public IDcpSetRequestParameters DcpSetParameters
        {
            get => dcpSetParameters;
            set
            {
                dcpSetParameters = value;
                OnPropertyChanged(nameof(DcpSetParameters));
            }
        }

        public ImRecordsViewModel ImRecords
        {
            get => imRecords;
            set
            {
                imRecords = value;
                OnPropertyChanged(nameof(ImRecords));
            }
        }

        public RelayCommand SetDeviceNameCommand
        {
            get => setDeviceNameCommand;
            set
            {
                setDeviceNameCommand = value;
                OnPropertyChanged(nameof(SetDeviceNameCommand));
            }
        }

        public RelayCommand DiscardChangesCommand
        {
            get => discardChangesCommand;
            set
            {
                discardChangesCommand = value;
                OnPropertyChanged(nameof(DiscardChangesCommand));
            }
        }


        public RelayCommand SetDeviceIpAddressCommand
        {
            get => setDeviceIpAddressCommand;
            set
            {
                setDeviceIpAddressCommand = value;
                OnPropertyChanged(nameof(SetDeviceIpAddressCommand));
            }
        }

        public RelayCommand LoadDiagnosticBufferCommand
        {
            get => loadDiagnosticBufferCommand;
            set
            {
                loadDiagnosticBufferCommand = value;
                OnPropertyChanged(nameof(LoadDiagnosticBufferCommand));
            }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                // The SelectedDevice setter folds this into IsDeviceReadOnly only at the next
                // selection. ReadPdRealDataRecord sends nothing while it is true.
                DeviceDetailsVm.IsReadOnly = isReadOnly;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        public bool IndexTrigger
        {
            get => indexTrigger;
            set
            {
                indexTrigger = value;
                OnPropertyChanged(nameof(IndexTrigger));
            }
        }

        public bool IsDeviceReadOnly
        {
            get => isDeviceReadOnly;
            set
            {
                isDeviceReadOnly = value;
                OnPropertyChanged(nameof(IsDeviceReadOnly));
            }
        }

        /// <summary>
        /// Sent in every ChangeSelectedDeviceEvent this list publishes. It is not set here, so it
        /// stays null until the owner assigns it.
        /// </summary>
        public string DeviceDetailsKey { get; set; }

        #region Constructor

        public DeviceListViewModel(IContainerProvider container, 
                                   IEventAggregator eventAggregator, 
                                   IRegionManager regionManager, 
                                   IMessageBoxService messageBoxService,
                                   ICommunicationManager communicationManager,
                                   IDataGridManager dataGridManager,
                                   IDeviceIndicationManager deviceIndicationManager,
                                   INetworkCoreManager networkCoreManager,
                                   IDcpSetNetworkParametersManager dcpSetManager, 
                                   INetworkScannerManager networkScannerManager)
        {
            this.networkScannerManager = networkScannerManager;
            this.container = container;
            DataGridManager = dataGridManager;
            this.deviceIndicationManager = deviceIndicationManager;
            EventAggregator = eventAggregator;
            this.regionManager = regionManager;
            MessageBoxService = messageBoxService;
            // Both confirmation dialogs start enabled.
            showIpWarning = true;
            showDeviceNameWarning = true;
            AreDeviceDetailsVisible = true;
            this.communicationManager = communicationManager;
            this.networkCoreManager = networkCoreManager;
            // Captured here so that later callbacks from other threads can be marshalled back to
            // the constructing thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            DeviceListType = DeviceListColorType.DeviceState;

            // Not started here; the first collection change starts it.
            refreshTimer = new Timer(1000);
            refreshTimer.Elapsed += RefreshTimer_Elapsed;

            // AreDetailsExpanded is still false at this point, so this sets the collapsed layout:
            // a 1* list, a 0 px splitter and Auto-sized details.
            UpdateDeviceListGridSizes();
            // Must be resolved before Initialize runs, because the SelectedDevices setter writes
            // through DeviceDetailsVm.
            DeviceDetailsVm = container.Resolve<DeviceDetailsViewModel>();
            DeviceConfiguration = new DeviceListConfigurationViewModel();
            this.dcpSetManager = dcpSetManager;
            // Initialize subscribes UpdateDeviceConfig, which reads networkScannerManager and
            // DeviceConfiguration; both are assigned above.
            Initialize();
        }

        #endregion
        #region Events

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for navigation requests to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion

        public void SetDeviceList(SerializableCollection<IDevice> devices)
        {
            // Queues the switch on the dispatcher of the calling thread, so it takes effect after
            // the current call returns. A non-null collection becomes the source of a filtered
            // default view. A null collection clears Devices and detaches the handler from the
            // previous collection.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                if (devices != null)
                {
                    deviceCollection = devices;
                    
                    Devices = CollectionViewSource.GetDefaultView(devices);
                    // A weak handler, so the collection does not keep this view model alive.
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(deviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                    // If setting the filter throws InvalidOperationException, the view stays
                    // unfiltered.
                    try
                    {
                        Devices.Filter = DeviceFilter;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                else
                {
                    Devices = null;
                    if (deviceCollection != null)
                    {
                        WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(deviceCollection, "CollectionChanged", DeviceCollection_CollectionChanged);
                    }
                }
            }));
        }

        /// <summary>
        /// Updates the sizing of the device list grid.
        /// </summary>
        private void UpdateDeviceListGridSizes()
        {
            // Set for the assignments below so that the height setters do not store them as user
            // sizes.
            updatingDeviceListGrid = true;
            if (AreDetailsExpanded && SelectedDevice != null)
            {
                // Once the sizes have been changed from outside, the stored heights come back.
                // Otherwise list and details share the space evenly: 1* and 1*, with an 11 px
                // splitter between them.
                if (deviceListHeightUpdated)
                {
                    DeviceListHeight = deviceListUserHeight;
                    DetailsSplitterHeight = new GridLength(11, GridUnitType.Pixel);

                    DetailsExpanderHeight = detailsExpanderUserHeight;
                }
                else
                {
                    DeviceListHeight = new GridLength(1, GridUnitType.Star);
                    DetailsSplitterHeight = new GridLength(11, GridUnitType.Pixel);
                    DetailsExpanderHeight = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                // With details collapsed or no selection, the list takes all the space, the
                // splitter disappears and the details row shrinks to its content.
                DeviceListHeight = new GridLength(1, GridUnitType.Star);
                DetailsSplitterHeight = new GridLength(0, GridUnitType.Pixel);
                DetailsExpanderHeight = new GridLength(1, GridUnitType.Auto);
            }

            updatingDeviceListGrid = false;
        }

     

        private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change restarts the one-second timer, so changes at 0, 300 and 700 ms lead to a
            // single refresh at about 1700 ms. Invoke runs the restart on the stored dispatcher,
            // whatever thread raised the change.
            dispatcher.Invoke(() =>
            {
                refreshTimer.Stop();
                refreshTimer.Start();
            });
        }

        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the refresh is marshalled to the
            // dispatcher. The timer is stopped first because a System.Timers.Timer repeats by
            // default. A refresh that throws InvalidOperationException is dropped, and the view
            // stays as it is until the next change.
            dispatcher.Invoke(() =>
            {
                try
                {
                    refreshTimer.Stop();
                    Devices?.Refresh();
                }
                catch (InvalidOperationException)
                {
                }
            });
        }

        #region Event Handler

        /// <summary>
        /// Refreshes DeviceConfiguration from the selected interface or device and publishes
        /// ConfigureDeviceEvent with that same object. Nothing is published without a selection.
        /// </summary>
        public void ConfigureDevice()
        {
            var currentSelectedDevice = GetDeviceControl();
            SetSelectedDeviceParameters(currentSelectedDevice);
            if (currentSelectedDevice != null)
            {
                eventAggregator.GetEvent<ConfigureDeviceEvent>().Publish(currentSelectedDevice);
            }
        }

        /// <summary>
        /// Returns the object that DCP requests act on: the selected interface when it belongs to
        /// the selected device, otherwise the device itself, and null without a selection. An
        /// interface left over from an earlier device fails the Contains check and is ignored.
        /// </summary>
        private IPnInterfaceBase GetDeviceControl()
        {
            IPnInterfaceBase device = SelectedDevice;
            if (SelectedDevice != null && SelectedInterface != null && SelectedDevice.Interfaces.Contains(SelectedInterface))
            {
                device = SelectedInterface;
            }
            return device;
        }


        #endregion

        /// <summary>
        /// Subscribes all events.
        /// </summary>
        public void SubscribeEvents()
        {
            // UpdateDeviceConfigurationEvent is not in this list; Initialize subscribes it for the
            // whole lifetime of the view model.
            eventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>().Subscribe(SelectDevice);
            eventAggregator.GetEvent<ShowIoCheckEvent>().Subscribe(ShowIOCheck);
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(SetSearchResults);
            eventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Subscribe(ReadPdRealDataRecord);
            eventAggregator.GetEvent<ReadArDataRecordsEvent>().Subscribe(ReadArDataRecords);
            eventAggregator.GetEvent<UpdateConfiguration>().Subscribe(RefreshConfiguration);
            // Whether DeviceDetailsVm subscribes depends on AreDeviceDetailsVisible at this
            // moment. UnsubscribeEvents checks the flag again, so the two calls match only if it
            // has not changed in between.
            if (AreDeviceDetailsVisible)
            {
                DeviceDetailsVm.SubscribeEvents();
            }
        }

        /// <summary>
        /// Unsubscribes all events.
        /// </summary>
        public void UnsubscribeEvents()
        {
            eventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>().Unsubscribe(SelectDevice);
            eventAggregator.GetEvent<ShowIoCheckEvent>().Unsubscribe(ShowIOCheck);
            eventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(SetSearchResults);
            eventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Unsubscribe(ReadPdRealDataRecord);
            eventAggregator.GetEvent<ReadArDataRecordsEvent>().Unsubscribe(ReadArDataRecords);
            eventAggregator.GetEvent<UpdateConfiguration>().Unsubscribe(RefreshConfiguration);

            if (AreDeviceDetailsVisible)
            {
                DeviceDetailsVm.UnsubscribeEvents();
            }
        }

        /// <summary>
        /// Keeps only items of the concrete Device type that are not marked duplicated and whose
        /// DeviceID differs from 2147483646. Other IDevice implementations are hidden as well.
        /// </summary>
        private static bool DeviceFilter(object item)
        {
            bool retVal = false;
            Device device = item as Device;
            if (device != null && device.DeviceID != 2147483646 && !device.IsDuplicated)
            {
                retVal = true;
            }

            return retVal;
        }

        private void SetSelectedDeviceParameters(IPnInterfaceBase selectedPnDevice)
        {
            // Null leaves DeviceConfiguration unchanged, so clearing the selection keeps the last
            // shown values.
            if (selectedPnDevice == null)
            {
                return;
            }

            DeviceConfiguration.UpdateValues(selectedPnDevice);
        }

        private void SetDeviceName()
        {
            // Works on the snapshot from CopyDeviceConfiguration; without one, the command does
            // nothing.
            if (deviceConfigurationCopy == null)
            {
                return;
            }
            // Acts as the go-ahead flag. It is cleared when the user answers anything other than
            // Yes.
            var setIpPrio = true;
            var iDevice = GetDeviceControl();
            //Checks if device name is changed and new device name does not equal to the old one.
            if (iDevice != null && (iDevice.NameOfStation != deviceConfigurationCopy.DeviceName))
            {
                //If the changedialog should not be shown again, the check if the user wants to set the device name again is not issued.
                if (showDeviceNameWarning)
                {
                    var title = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetDeviceNameTitle;
                    var message = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetDeviceNameMsg;

                    VeltezaMessageBoxResult result = messageBoxService.ShowQuestion(title, message, showDeviceNameWarning, MessageBoxImage.Asterisk, string.Empty);
                    // Answering Yes with the checkbox ticked sets showDeviceNameWarning to false,
                    // so later renames skip this dialog.
                    if (result.Result == MessageBoxResult.Yes)
                    {
                        showDeviceNameWarning = !result.IsChecked;
                    }
                    else
                    {
                        setIpPrio = false;
                    }
                }

                if (setIpPrio)
                {
                    if (iDevice.NameOfStation == deviceConfigurationCopy.DeviceName)
                    {
                        return;
                    }
                    // The request carries the whole snapshot, so the copy's IP, mask and gateway
                    // are sent together with the new name.
                    DcpSetParameters = CreateRequestParameters(deviceConfigurationCopy);

                    dcpSetManager.SetNetworkParameters(DcpSetParameters);
                }
                else
                {
                    // A declined rename reloads the editable values from the device.
                    DiscardChanges();
                }
            }
            else
            {
                // Also reached when there is no selection or the name is unchanged.
                DiscardChanges();
            }
        }

        private DcpSetRequestParameters CreateRequestParameters(DeviceListConfigurationViewModel deviceConfig)
        {
            var selectedPnInterface = new PnInterface();
            selectedPnInterface.NameOfStation = deviceConfig.DeviceName;
            selectedPnInterface.IPAddress = deviceConfig.IpAddress;
            selectedPnInterface.NetworkMask = deviceConfig.NetworkMask.Equals("0.0.0.0") ? "255.255.255.0" : deviceConfig.NetworkMask;
            selectedPnInterface.GatewayIP = deviceConfig.GatewayIpAddress;
            IPnInterfaceBase config = selectedPnInterface;

            // This local shadows the deviceConfigurationCopy field, which is left unchanged here.
            var deviceConfigurationCopy = new DeviceConfiguration(selectedDevice,
                                                                  config,
                                                                  string.Empty,
                                                                  BuilderDhcpIdentType.ClientIdentifier,
                                                                  null);

            deviceConfigurationCopy.SelectedInterface = SelectedInterface;
           
            deviceConfigurationCopy.IsChangePermanent = deviceConfig.IsChangePermanent;
            
            deviceConfigurationCopy.CurrentTopology = Topology;

            // The four callbacks let the set manager ask the user and report back. Each one runs
            // its UI work through the stored dispatcher.
            var dcpSetRequestParameters = new DcpSetRequestParameters(deviceConfigurationCopy)
            {
                ConfirmClones = ConfirmClones,
                ConfirmActiveArSet = ConfirmActiveArSet,
                ShowCommunicationErrorInfo = ShowCommunicationErrorInfo,
                SetNetworkParametersFinished = SetNetworkParametersFinished,
            };
            return dcpSetRequestParameters;
        }

        /// <summary>
        /// Returns true only if the user answers Yes. An empty device name selects the general
        /// message, and any other name is formatted into the specific one. Invoke blocks until the
        /// dialog closes, so result is set before it is returned.
        /// </summary>
        private bool ConfirmClones(string devicename)
        {
            var result = false;

            var title = Resources.Msg_DorroroGuiCommon_Dialogs_SetNetworkParametersError_Title;
            var message = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg04;
            if (devicename != string.Empty)
            {
                message = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg01, devicename);
            }

            dispatcher.Invoke(() =>
            {
                MessageBoxResult messageBox = messageBoxService.ShowQuestion(title, message, DorroroMessageButton.YesNo);
                result = messageBox == MessageBoxResult.Yes;
            });
            return result;
        }

        /// <summary>
        /// Same blocking pattern: the caller's title and message are shown as a warning question,
        /// and only Yes returns true.
        /// </summary>
        private bool ConfirmActiveArSet(string title, string message)
        {
            var result = false;
            dispatcher.Invoke(() =>
            {
                var messageBox = messageBoxService.ShowWarningQuestion(title, message, true);
                result = messageBox.Result == MessageBoxResult.Yes;
            });
            return result;
        }

        private void ShowCommunicationErrorInfo(string title, string message, IScannerDevice device)
        {
            dispatcher.Invoke(() =>
            {
                // The list holds one entry, so the station name appears alone on the line below
                // the message.
                messageBoxService.ShowInformation(title, message + Environment.NewLine + string.Join(Environment.NewLine, new List<string> { device.NameOfStation }));
            });
        }

        /// <summary>
        /// Two Invokes run in order. First ToggleOnlineTopologyWaitingEvent is published with
        /// false, then UpdateDeviceConfigurationEvent makes UpdateDeviceConfig reload the edited
        /// values from the device.
        /// </summary>
        private void SetNetworkParametersFinished()
        {
            dispatcher.Invoke(() =>
            {
                eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(false);
            });

            dispatcher.Invoke(() =>
            {
                eventAggregator.GetEvent<UpdateDeviceConfigurationEvent>().Publish();
            });
        }

        private bool SetIpConfirmation()
        {
            var setIpPrio = true;
            //If the changedialog should not be shown again, the check if the user wants to set the ip address and network mask is not issued.
            if (!showIpWarning)
            {
                return setIpPrio;
            }

            var title = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpTitle;
            var message = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpMsg;
            var additionalMsg = Resources
                                   .Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpInfoMsg;

            // Yes with the checkbox ticked clears showIpWarning for later calls; any other answer
            // returns false.
            VeltezaMessageBoxResult result = messageBoxService.ShowQuestion(title, message, showIpWarning, MessageBoxImage.Asterisk, additionalMsg);
            if (result.Result == MessageBoxResult.Yes)
            {
                showIpWarning = !result.IsChecked;
            }
            else
            {
                setIpPrio = false;
            }

            return setIpPrio;
        }

        /// <summary>
        /// Sends the snapshot from CopyDeviceConfiguration, not the live DeviceConfiguration, and
        /// only when both a snapshot and a selection exist.
        /// </summary>
        private void SetIPConfiguration()
        {
            if (deviceConfigurationCopy == null)
            {
                return;
            }

            if (GetDeviceControl() == null || DeviceConfiguration == null)
            {
                return;
            }

            DcpSetParameters = CreateRequestParameters(deviceConfigurationCopy);

            dcpSetManager.SetNetworkParameters(DcpSetParameters);
        }
        /// <summary>
        /// Handler of UpdateConfiguration, also called by DiscardChanges. It reloads
        /// DeviceConfiguration from the selected interface or device and ignores its parameter.
        /// </summary>
        private void RefreshConfiguration(object parameter)
        {
            var currentSelectedDevice = GetDeviceControl();
            if (currentSelectedDevice != null)
            {
                SetSelectedDeviceParameters(currentSelectedDevice);
            }
        }

        /// <summary>
        ///     Event handler of 'set device ip address' command
        /// </summary>
        private void SetDeviceIpAddress()
        {
            var iDevice = GetDeviceControl();
            if (iDevice != null)
            {
                // Change detection compares the live DeviceConfiguration with the device, while
                // the values sent come from the snapshot. A changed gateway alone is enough to
                // ask.
                if ((iDevice.IPAddress != DeviceConfiguration.IpAddress) || (iDevice.NetworkMask != DeviceConfiguration.NetworkMask) || (iDevice.GatewayIP != DeviceConfiguration.GatewayIpAddress))
                {
                    if (SetIpConfirmation())
                    {
                        SetIPConfiguration();

                        return;
                    }
                    DiscardChanges();
                    return;
                }
            }
            // With no selection, or no difference, the edits are reset.
            DiscardChanges();
        }

        /// <summary>
        /// discards the changed device configuration
        /// </summary>
        private void DiscardChanges()
        {
            // Reloads the editable values from the device or interface and points ImRecords back
            // at the selected device.
            RefreshConfiguration(null);
            ImRecords.Data.Device = SelectedDevice;
        }

        private void Initialize()
        {
            // Assigned through the property, which also hands the collection to DeviceDetailsVm.
            SelectedDevices = new ObservableCollection<IDevice>();
            IsHighlightUnlocked = true;
            SetDeviceNameCommand = new RelayCommand(p => SetDeviceName());
            SetDeviceIpAddressCommand = new RelayCommand(p => SetDeviceIpAddress());
            DiscardChangesCommand = new RelayCommand(p => DiscardChanges());
            ImRecords = new ImRecordsViewModel(communicationManager);
            // This subscription is made outside SubscribeEvents, so UnsubscribeEvents does not
            // remove it.
            EventAggregator.GetEvent<UpdateDeviceConfigurationEvent>().Subscribe(UpdateDeviceConfig);
        }

        #region IO-Check

        public void ShowIOCheck(IDevice device)
        {
            // Stored before navigating, because the workspace navigation callback publishes it
            // through SendDevice.
            this.device = device;

            regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
            regionManager.RequestNavigate("WorkspaceRegion", "IoCheckWorkspace", p => SendDevice());
        }

        private void SetSearchResults(ShowSearchResultsEventArgs args)
        {
            // While the results are applied, a SelectedDevice change does not publish a topology
            // highlight.
            IsHighlightUnlocked = false;

            Expression = args.Expression;
            SearchResults = args.SearchResults;

            IsHighlightUnlocked = true;
        }
        
        /// <summary>
        /// Starts sending of selected device to IO-Check workspace
        /// </summary>
        private void SendDevice()
        {
            eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(device);
        }

        #endregion

        private void HighlightDevice()
        {
            // Publishes the current selection, which can be null when the selection was just
            // cleared.
            eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Publish(SelectedDevice);
        }
        /// <summary>
        /// Selects device in DeviceList.
        /// </summary>
        /// <param name="highlightedDevice">Device to select.</param>
        private void SelectDevice(IDevice highlightedDevice)
        {
            IsHighlightUnlocked = false;

            if (highlightedDevice != null && deviceCollection != null)
            {
                var newSelectedDevice = deviceCollection.FirstOrDefault(p => p == highlightedDevice);

                // Try to select by chassis Id if first try found nothing
                if (newSelectedDevice == null && !string.IsNullOrEmpty(highlightedDevice.ChassisId))
                {
                    newSelectedDevice = deviceCollection.FirstOrDefault(p => p.ChassisId == highlightedDevice.ChassisId);
                }

                // Try to select by nameOfStation if second try found nothing
                if (newSelectedDevice == null && !string.IsNullOrEmpty(highlightedDevice.NameOfStation))
                {
                    newSelectedDevice = deviceCollection.FirstOrDefault(p => p.NameOfStation == highlightedDevice.NameOfStation);
                }


                // Both branches set IsScrollUnlocked before the selection changes. Only the branch
                // without a current selection clears SelectedDevices first.
                if (SelectedDevice != null)
                {
                    IsScrollUnlocked = true;
                    SelectedDevice = newSelectedDevice;
                }
                else
                {
                    IsScrollUnlocked = true;
                    SelectedDevices.Clear();
                    SelectedDevice = newSelectedDevice;
                }
            }
            else
            {
                // A null device, or a list without a collection, clears the selection unless the
                // value already equals SelectedDevice.
                if (highlightedDevice != SelectedDevice)
                {
                    SelectedDevices.Clear();
                    SelectedDevice = null;
                }
            }

            // Restored last, so none of the selection changes above published a highlight.
            IsHighlightUnlocked = true;
        }
        private void ReadPdRealDataRecord(IDevice device)
        {
            // Sends nothing for a null device or while the list is read-only. Each call uses a new
            // CommunicationTicket.
            if (device != null && !IsReadOnly)
            {
                var ticket = new CommunicationTicket();
                communicationManager.GetDevicePdRealDataRecord(ticket, device);
            }
        }

        private void ReadArDataRecords(object parameter)
        {
            // Requests AR data records for every device in the source collection, including items
            // the filter hides, with one CommunicationTicket each. Without a collection nothing is
            // sent.
            if (deviceCollection != null)
            {
                foreach (IDevice device in deviceCollection)
                {
                    var ticket = new CommunicationTicket();
                    communicationManager.GetDeviceArDataRecord(ticket, device);
                }
            }
        }

        public void CopyDeviceConfiguration()
        {
            // The set-name and set-IP commands send only this snapshot, so edits made after it are
            // not sent until it is called again.
            deviceConfigurationCopy = DeviceConfiguration.CreateCopy();

        }
    }
}
