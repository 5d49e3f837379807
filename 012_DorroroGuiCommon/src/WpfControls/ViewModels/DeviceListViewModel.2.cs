/*
 * Backs a device list view: it wraps the device collection in a filtered collection view that
 * refreshes one second after the collection stops changing. It tracks the selected device and, for
 * devices with several interfaces, the selected interface, and builds a
 * DeviceConfigurationViewModel for whichever of the two is active. Selection changes are passed to
 * a DeviceDetailsViewModel, to ChangeSelectedDeviceEvent subscribers and, while
 * IsHighlightUnlocked is set, to the topology highlight event. The name and IP commands ask for
 * confirmation and then run DeviceConfiguration.SetCommand, or rebuild the configuration to
 * discard edits. Grid row heights follow the expansion state and any sizes the user has set.
 */
namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;

    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    using Dorroro.Common;
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Common.Interfaces;
    using Dorroro.Domain;
    using Dorroro.Domain.Interfaces;
    using Dorroro.Gui.Common.Dialogs.ViewModels;
    using Dorroro.Gui.Common.Events;
    using Dorroro.Gui.Common.Events.DeviceList;
    using Dorroro.Gui.Common.Events.Topology;
    using Dorroro.Gui.Common.Regions;
    using Dorroro.Gui.Common.Services;
    using Dorroro.Gui.Common.Services.Events;

    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Interfaces;
    using Velteza.UI.Common.ViewModels;
    using Dorroro.Common.Extensions;


    /// <summary>
    /// Prism navigation target for the device list; the INavigationAware callbacks below do no
    /// work.
    /// </summary>
    public class DeviceListViewModel : ViewModelBase, INavigationAware
    {
        private IDataGridManager dataGridManager;
        private IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly Dispatcher dispatcher;

        private IDevice selectedDevice;
        private ObservableCollection<IDevice> selectedDevices;

        private bool isHighlightUnlocked;

        private ICollectionView devices;
        private ObservableCollection<IDevice> deviceCollection;

        private IMessageBoxService messageBoxService;

        /// <summary>
        /// Device passed to ShowIOCheck, kept until the IO check workspace navigation completes and
        /// SendDevice publishes it.
        /// </summary>
        private IDevice device;

        private IEnumerable<ISearchable> searchResults;

        private IPort selectedPort;

        private bool isAllExpanded;

        private DeviceConfigurationViewModel deviceConfiguration;

        private ImRecordsViewModel imRecords;

        private RelayCommand setDeviceNameCommand;
        private RelayCommand setDeviceIpAddressCommand;
        private RelayCommand loadDiagnosticBufferCommand;
        private RelayCommand discardChangesCommand;

        private Topology topology;

        private bool isReadOnly;

        /// <summary>
        /// Only stored and raised as a change notification; nothing in this class reads it.
        /// </summary>
        private bool indexTrigger;

        /// <summary>
        /// While true, changing IP settings first asks for confirmation; a checked box in that
        /// dialog turns it off for the rest of this instance's life.
        /// </summary>
        private bool showIpWarning;

        /// <summary>
        /// Same role as showIpWarning, for the station name dialog.
        /// </summary>
        private bool showDeviceNameWarning;

        private bool isImDataInDetailVisible;
        private readonly ICommunicationManager communicationManager;

        private FailureType diagBufferState;

        private bool isScrollUnlocked;

        private IPnInterface selectedInterface;

        private bool isDeviceReadOnly;
        private DeviceListColorType deviceListType;
        /// <summary>
        /// Debounce timer: each collection change restarts it, and the view is refreshed once it
        /// elapses.
        /// </summary>
        private readonly Timer refreshTimer;
        private GridLength detailsExpanderHeight;
        private GridLength deviceListHeight;
        /// <summary>
        /// Last list height set from outside UpdateDeviceListGridSizes, reapplied when the details
        /// are expanded again.
        /// </summary>
        private GridLength deviceListUserHeight;
        private GridLength detailsSplitterHeight;
        /// <summary>
        /// Last details expander height set from outside UpdateDeviceListGridSizes; see
        /// deviceListUserHeight.
        /// </summary>
        private GridLength detailsExpanderUserHeight;
        private bool areDetailsExpanded;
        /// <summary>
        /// Set while UpdateDeviceListGridSizes assigns heights, so the height setters can tell
        /// layout changes from user resizes.
        /// </summary>
        private bool updatingDeviceListGrid;
        /// <summary>
        /// Becomes true on the first user resize of either row and is never reset, after which the
        /// expanded layout uses the stored user heights.
        /// </summary>
        private bool deviceListHeightUpdated;
        private readonly IDeviceIndicationManager deviceIndicationManager;
        private string expression;
        private bool showOnlineDiagInfo;

        private bool areDeviceDetailsVisible;
        private DeviceDetailsViewModel deviceDetailsVm;

        private IUnityContainer unityContainer;

        /// <summary>
        /// Order matters: DeviceDetailsVm is resolved before Initialize, because Initialize assigns
        /// SelectedDevices, and that setter writes through to DeviceDetailsVm.
        /// </summary>
        public DeviceListViewModel(IUnityContainer unityContainer, IEventAggregator eventAggregator, IRegionManager regionManager, IMessageBoxService messageBoxService, ICommunicationManager communicationManager, IDataGridManager dataGridManager, IDeviceIndicationManager deviceIndicationManager)
        {
            this.unityContainer = unityContainer;
            this.DataGridManager = dataGridManager;
            this.deviceIndicationManager = deviceIndicationManager;
            this.EventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.MessageBoxService = messageBoxService;
            this.showIpWarning = true;
            this.showDeviceNameWarning = true;
            this.AreDeviceDetailsVisible = true;
            this.communicationManager = communicationManager;
            // Captures the constructing thread's dispatcher; the timer and collection handlers
            // later queue their work onto that thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.DeviceListType = DeviceListColorType.DeviceState;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // RefreshTimer_Elapsed marshals the refresh through the dispatcher.
            this.refreshTimer = new Timer(1000);
            this.refreshTimer.Elapsed += this.RefreshTimer_Elapsed;
            // No device is selected yet, so this takes the collapsed branch: list 1*, splitter 0
            // px, expander Auto.
            this.UpdateDeviceListGridSizes();
            this.DeviceDetailsVm = unityContainer.Resolve<DeviceDetailsViewModel>();

            this.Initialize();
        }

        public DeviceDetailsViewModel DeviceDetailsVm
        {
            get
            {
                return this.deviceDetailsVm;
            }

            set
            {
                this.deviceDetailsVm = value;
                this.OnPropertyChanged("DeviceDetailsVm");
            }
        }

        public bool ShowOnlineDiagInfo
        {
            get
            {
                return this.showOnlineDiagInfo;
            }
            set
            {
                this.showOnlineDiagInfo = value;
                this.OnPropertyChanged("ShowOnlineDiagInfo");
            }
        }

        public IDataGridManager DataGridManager
        {
            get
            {
                return this.dataGridManager;
            }

            set
            {
                this.dataGridManager = value;
                this.OnPropertyChanged("DataGridManager");
            }
        }

        public DeviceListColorType DeviceListType
        {
            get 
            { 
                return this.deviceListType; 
            }

            set 
            {
                this.deviceListType = value;
                this.OnPropertyChanged("DeviceListType");
            }
        }

        public IEventAggregator EventAggregator
        {
            get
            {
                return this.eventAggregator;
            }

            set
            {
                this.eventAggregator = value;
                this.OnPropertyChanged("EventAggregator");
            }
        }

        public IMessageBoxService MessageBoxService
        {
            get
            {
                return this.messageBoxService;
            }

            set
            {
                this.messageBoxService = value;
                this.OnPropertyChanged("MessageBoxService");
            }
        }

        public IDevice SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }

            // Steps run in a fixed order: details, event, configuration, highlight, layout,
            // read-only state, interface. The change notification for SelectedDevice itself is
            // raised last, after all of them.
            set
            {
                this.selectedDevice = value;
                // Clearing the selection collapses the details; the AreDetailsExpanded setter then
                // recomputes the grid sizes.
                if (this.AreDetailsExpanded && value == null)
                {
                    this.AreDetailsExpanded = false;
                }

                // Skipped when the details are hidden, so the details view model can keep an older
                // selection.
                if (this.AreDeviceDetailsVisible)
                {
                    this.DeviceDetailsVm.SelectedDevice = this.selectedDevice;
                }

                // The payload carries DeviceDetailsKey, so listeners can tell which list raised
                // the change.
                this.eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Publish(new ChangeSelectedDeviceEventArgs(this.DeviceDetailsKey, this.SelectedDevice, this.SelectedDevices));

                // Builds the configuration for the device itself. A null device leaves the
                // previous DeviceConfiguration in place, because SetSelectedDeviceParameters
                // ignores null.
                this.SetSelectedDeviceParameters(this.selectedDevice);

                // Cleared by SelectDevice and SetSearchResults, so a selection that came from
                // outside is not echoed back to the topology.
                if (this.IsHighlightUnlocked)
                {
                    this.HighlightDevice();
                }

                this.UpdateDeviceListGridSizes();

                if (this.selectedDevice != null)
                {
                     // A device with more than one interface is always read-only here; for
                     // example, two interfaces with IsReadOnly false still give true.
                     this.IsDeviceReadOnly = this.selectedDevice.Interfaces.Count > 1 || this.IsReadOnly;
                    
                     this.ImRecords.Data.Device = this.selectedDevice;

                    if (this.selectedDevice.Interfaces.Count > 1)
                    {
                        // Picks the first connected interface, or null if none is connected. If
                        // that equals the current SelectedInterface, the setter does nothing and
                        // the configuration built at the step above stays.
                        this.SelectedInterface = this.selectedDevice.Interfaces.FirstOrDefault(p => p.IsConnected);
                    }
                    else
                    {
                        // For a single-interface device the interface selection is cleared, so
                        // GetDeviceControl falls back to the device.
                        this.SelectedInterface = null;
                    }
                }

                this.OnPropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// Reads every public property of IMData by reflection. A property that is not a string
        /// becomes null through the 'as' cast and counts as empty, so the result is true only if at
        /// least one string property is non-empty.
        /// </summary>
        private bool ImRecordContainsData(IMData iMData)
        {
            PropertyInfo[] imDataProperties = typeof(IMData).GetProperties();
            bool containsData = false;
            foreach (PropertyInfo prop in imDataProperties)
            {
                if (!string.IsNullOrEmpty(prop.GetValue(iMData) as string))
                {
                    containsData = true;
                }
            }

            return containsData;
        }

        public IPnInterface SelectedInterface
        {
            get
            {
                return this.selectedInterface;
            }

            set
            {
                // The equality guard means setting the same interface again does not rebuild
                // DeviceConfiguration or discard edits made to it.
                if (selectedInterface != value)
                {
                    this.selectedInterface = value;
                    // When the value is null this does nothing, and the configuration from the
                    // last non-null call stays active.
                    this.SetSelectedDeviceParameters(this.selectedInterface);
                    this.OnPropertyChanged("SelectedInterface");
                }
            }
        }

        public GridLength DetailsExpanderHeight
        {
            get
            {
                return this.detailsExpanderHeight;
            }

            set
            {
                this.detailsExpanderHeight = value;
                // Only assignments made outside UpdateDeviceListGridSizes, such as a splitter drag
                // written back through a binding, are remembered as user heights.
                if (!this.updatingDeviceListGrid)
                {
                    this.deviceListHeightUpdated = true;
                    this.detailsExpanderUserHeight = this.detailsExpanderHeight;
                }

                this.OnPropertyChanged("DetailsExpanderHeight");
            }
        }

        public GridLength DeviceListHeight
        {
            get
            {
                return this.deviceListHeight;
            }

            set
            {
                this.deviceListHeight = value;
                // Same rule as DetailsExpanderHeight: a user resize of the list is stored and
                // marks the layout as user-sized.
                if (!this.updatingDeviceListGrid)
                {
                    this.deviceListHeightUpdated = true;
                    this.deviceListUserHeight = this.deviceListHeight;
                }

                this.OnPropertyChanged("DeviceListHeight");
            }
        }

        public GridLength DetailsSplitterHeight
        {
            get
            {
                return this.detailsSplitterHeight;
            }

            set
            {
                this.detailsSplitterHeight = value;
                this.OnPropertyChanged("DetailsSplitterHeight");
            }
        }

        public bool IsHighlightUnlocked
        {
            get
            {
                return this.isHighlightUnlocked;
            }

            set
            {
                this.isHighlightUnlocked = value;
                this.OnPropertyChanged("IsHighlightUnlocked");
            }
        }

        public bool IsImDataInDetailVisible
        {
            get
            {
                return this.isImDataInDetailVisible;
            }

            set
            {
                this.isImDataInDetailVisible = value;
                this.OnPropertyChanged("IsImDataInDetailVisible");
            }
        }

        public bool IsScrollUnlocked
        {
            get
            {
                return this.isScrollUnlocked;
            }

            set
            {
                this.isScrollUnlocked = value;
                this.OnPropertyChanged("IsScrollUnlocked");
            }
        }

        public FailureType DiagBufferState
        {
            get
            {
                return this.diagBufferState;
            }

            set
            {
                this.diagBufferState = value;
                this.OnPropertyChanged("DiagBufferState");
            }
        }

        public ObservableCollection<IDevice> SelectedDevices
        {
            get
            {
                return this.selectedDevices;
            }

            set
            {
                this.selectedDevices = value;
                // Forwarded without a visibility check, unlike SelectedDevice; DeviceDetailsVm
                // must already be set.
                this.DeviceDetailsVm.SelectedDevices = this.selectedDevices;
                this.OnPropertyChanged("SelectedDevices");
            }
        }

        public Topology Topology
        {
            get
            {
                return this.topology;
            }

            set
            {
                if (this.topology != value)
                {
                    this.topology = value;
                    this.OnPropertyChanged("Topology");
                }
            }
        }

        public ICollectionView Devices
        {
            get
            {
                return this.devices;
            }

            set
            {
                if (this.devices != value)
                {
                    this.devices = value;
                    this.OnPropertyChanged("Devices");
                }
            }
        }

        public string Expression
        {
            get { return expression; }
            set
            {
                expression = value;
                OnPropertyChanged("Expression");
            }
        }

        public IEnumerable<ISearchable> SearchResults
        {
            get
            {
                return this.searchResults;
            }

            set
            {
                this.searchResults = value;
                this.OnPropertyChanged("SearchResults");
            }
        }

        public bool AreDetailsExpanded
        {
            get
            {
                return this.areDetailsExpanded;
            }

            set
            {
                this.areDetailsExpanded = value;
                // Expanding or collapsing switches the rows between the collapsed and expanded
                // layouts at once.
                this.UpdateDeviceListGridSizes();
                this.OnPropertyChanged("AreDetailsExpanded");
            }
        }

        public bool IsAllExpanded
        {
            get
            {
                return this.isAllExpanded;
            }

            set
            {
                this.isAllExpanded = value;
                // Goes through the AreDetailsExpanded setter, so the grid sizes are recomputed as
                // well.
                this.AreDetailsExpanded = this.isAllExpanded;
                this.DeviceDetailsVm.IsAllExpanded = this.isAllExpanded;
                this.OnPropertyChanged("IsAllExpanded");
            }
        }

        public bool AreDeviceDetailsVisible
        {
            get { return areDeviceDetailsVisible; }
            set
            {
                areDeviceDetailsVisible = value;
                OnPropertyChanged("AreDeviceDetailsVisible");
            }
        }

        public DeviceConfigurationViewModel DeviceConfiguration
        {
            get
            {
                return this.deviceConfiguration;
            }

            set
            {
                this.deviceConfiguration = value;
                this.OnPropertyChanged("DeviceConfiguration");
            }
        }

        public ImRecordsViewModel ImRecords
        {
            get
            {
                return this.imRecords;
            }

            set
            {
                this.imRecords = value;
                this.OnPropertyChanged("ImRecords");
            }
        }

        public RelayCommand SetDeviceNameCommand
        {
            get
            {
                return this.setDeviceNameCommand;
            }

            set
            {
                this.setDeviceNameCommand = value;
                this.OnPropertyChanged("SetDeviceNameCommand");
            }
        }

        public RelayCommand DiscardChangesCommand
        {
            get
            {
                return this.discardChangesCommand;
            }

            set
            {
                this.discardChangesCommand = value;
                this.OnPropertyChanged("DiscardChangesCommand");
            }
        }

        public RelayCommand SetDeviceIpAddressCommand
        {
            get
            {
                return this.setDeviceIpAddressCommand;
            }

            set
            {
                this.setDeviceIpAddressCommand = value;
                this.OnPropertyChanged("SetDeviceIpAddressCommand");
            }
        }

        public RelayCommand LoadDiagnosticBufferCommand
        {
            get
            {
                return this.loadDiagnosticBufferCommand;
            }

            set
            {
                this.loadDiagnosticBufferCommand = value;
                this.OnPropertyChanged("LoadDiagnosticBufferCommand");
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.isReadOnly = value;
                // IsDeviceReadOnly combines this flag with the interface count, but it is only
                // recomputed when SelectedDevice is next assigned.
                this.DeviceDetailsVm.IsReadOnly = this.isReadOnly;
                this.OnPropertyChanged("IsReadOnly");
            }
        }

        public bool IndexTrigger
        {
            get
            {
                return this.indexTrigger;
            }

            set
            {
                this.indexTrigger = value;
                this.OnPropertyChanged("IndexTrigger");
            }
        }

        public bool IsDeviceReadOnly
        {
            get
            {
                return this.isDeviceReadOnly;
            }

            set
            {
                this.isDeviceReadOnly = value;
                this.OnPropertyChanged("IsDeviceReadOnly");
            }
        }

        /// <summary>
        /// Identifies this list in ChangeSelectedDeviceEvent payloads.
        /// </summary>
        public string DeviceDetailsKey { get; set; }


        /// <summary>
        /// Check if view should be opened.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>
        /// Returns true for multiple instances of view.
        /// </returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Triggered when navigating from this view.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Triggered when navigated to this view.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public void SetDeviceList(ObservableCollection<IDevice> devices)
        {
            // Runs asynchronously on the calling thread's dispatcher, so Devices is not yet
            // replaced when this method returns.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (devices != null)
                    {
                        this.deviceCollection = devices;
                        this.Devices = CollectionViewSource.GetDefaultView(devices);
                        // The weak event manager does not keep this view model alive through the
                        // collection. A later call with another collection adds a handler to that
                        // collection as well.
                        CollectionChangedEventManager.AddHandler(this.deviceCollection, this.DeviceCollection_CollectionChanged);
                        try
                        {
                            // The static DeviceFilter is applied to the default view. An
                            // InvalidOperationException here is swallowed, and the view then stays
                            // unfiltered.
                            this.Devices.Filter = DeviceFilter;
                        }
                        catch (InvalidOperationException)
                        {
                           // $IGNORED
                        }
                    }
                    else
                    {
                        // With null input the view is cleared and change notifications from the
                        // previous collection are detached, but deviceCollection still holds the
                        // previous collection, which SelectDevice and ReadArDataRecords keep
                        // using.
                        this.Devices = null;
                        if (this.deviceCollection != null)
                        {
                            CollectionChangedEventManager.RemoveHandler(this.deviceCollection, this.DeviceCollection_CollectionChanged);
                        }
                    }
                }),
                null);
        }

        /// <summary>
        /// Three layouts, depending on state. Collapsed or nothing selected: list 1*, splitter 0
        /// px, expander Auto. Expanded before any user resize: 1*, 11 px, 1*, splitting the space
        /// evenly. Expanded after a user resize: the stored user heights with an 11 px splitter.
        /// </summary>
        private void UpdateDeviceListGridSizes()
        {
            // The flag stops the height setters below from recording these values as user sizes.
            this.updatingDeviceListGrid = true;
            if (this.AreDetailsExpanded && this.SelectedDevice != null)
            {
                if (this.deviceListHeightUpdated)
                {
                    this.DeviceListHeight = this.deviceListUserHeight;
                    this.DetailsSplitterHeight = new GridLength(11, GridUnitType.Pixel);
                    this.DetailsExpanderHeight = this.detailsExpanderUserHeight;
                }
                else
                {
                    this.DeviceListHeight = new GridLength(1, GridUnitType.Star);
                    this.DetailsSplitterHeight = new GridLength(11, GridUnitType.Pixel);
                    this.DetailsExpanderHeight = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                this.DeviceListHeight = new GridLength(1, GridUnitType.Star);
                this.DetailsSplitterHeight = new GridLength(0, GridUnitType.Pixel);
                // An Auto row sizes to its content, so the collapsed expander takes only the space
                // it needs and the list gets the rest.
                this.DetailsExpanderHeight = new GridLength(1, GridUnitType.Auto);
            }

            this.updatingDeviceListGrid = false;
        }

        /// <summary>
        /// Handlers may run on any thread, so the restart is queued to the dispatcher. Changes at
        /// 0, 300 and 600 ms give a single refresh at about 1600 ms.
        /// </summary>
        private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                this.refreshTimer.Stop();
                this.refreshTimer.Start();
            }));
        }

        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Elapsed would otherwise repeat every second; stopping here makes each burst of
                // changes cause a single refresh.
                this.refreshTimer.Stop();
                this.dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // InvalidOperationException from Refresh, for example while the view is
                        // busy, is swallowed; the next change restarts the timer.
                        this.Devices.Refresh();
                    }
                    catch (InvalidOperationException)
                    {
                        // $IGNORED
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                   // $IGNORED
            }
        }

        /// <summary>
        /// Rebuilds the configuration for the active device or interface, then publishes it to
        /// ConfigureDeviceEvent subscribers; nothing is published when nothing is selected.
        /// </summary>
        public void ConfigureDevice()
        {
            IPnInterfaceBase selectedDevice = this.GetDeviceControl();
            this.SetSelectedDeviceParameters(selectedDevice);
            if (selectedDevice != null)
            {
                this.eventAggregator.GetEvent<Events.Topology.ConfigureDeviceEvent>().Publish(selectedDevice);
            }
        }

        /// <summary>
        /// Returns the selected interface if it belongs to the selected device, otherwise the
        /// device itself, or null if no device is selected.
        /// </summary>
        private IPnInterfaceBase GetDeviceControl()
        {
            IPnInterfaceBase dev = this.SelectedDevice;

            if (this.SelectedDevice != null &&
                this.SelectedInterface != null &&
                this.SelectedDevice.Interfaces.Contains(this.SelectedInterface))
            {
                dev = this.SelectedInterface;
            }

            return dev;
        }
     

        /// <summary>
        /// Subscribes the device list for all necessary events.
        /// </summary>
        public void SubscribeEvents()
        {
            // Each subscription here has a matching Unsubscribe in UnsubscribeEvents, using the
            // same handler.
            this.eventAggregator.GetEvent<Events.DeviceList.HighlightDeviceInDeviceListEvent>().Subscribe(this.SelectDevice);
            this.eventAggregator.GetEvent<ShowIoCheckEvent>().Subscribe(this.ShowIOCheck);
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(this.SetSearchResults);
            this.eventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Subscribe(this.ReadPdRealDataRecord);
            this.eventAggregator.GetEvent<ReadArDataRecordsEvent>().Subscribe(this.ReadArDataRecords);
            this.eventAggregator.GetEvent<UpdateConfiguration>().Subscribe(this.RefreshConfiguration);
            // The details subscriptions depend on AreDeviceDetailsVisible at the time of each
            // call, so the pair only matches when the flag is unchanged in between.
            if (this.AreDeviceDetailsVisible)
            {
                this.DeviceDetailsVm.SubscribeEvents();
            }
        }

        /// <summary>
        /// Unsubscribes the device list from all events.
        /// </summary>
        public void UnsubscribeEvents()
        {
            this.eventAggregator.GetEvent<Events.DeviceList.HighlightDeviceInDeviceListEvent>().Unsubscribe(this.SelectDevice);
            this.eventAggregator.GetEvent<ShowIoCheckEvent>().Unsubscribe(this.ShowIOCheck);
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(this.SetSearchResults);
            this.eventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Unsubscribe(this.ReadPdRealDataRecord);
            this.eventAggregator.GetEvent<ReadArDataRecordsEvent>().Unsubscribe(this.ReadArDataRecords);
            this.eventAggregator.GetEvent<UpdateConfiguration>().Unsubscribe(this.RefreshConfiguration);
            if (this.AreDeviceDetailsVisible)
            {
                this.DeviceDetailsVm.UnsubscribeEvents();
            }
        }

        /// <summary>
        /// Only instances of the concrete Device class can pass; any other IDevice implementation
        /// is hidden.
        /// </summary>
        private static bool DeviceFilter(object item)
        {
            bool accepted = false;
            var dev = item as Device;

            if (dev != null)
            {
                // Hides devices whose DeviceID equals this value, and devices flagged as
                // duplicated.
                if (dev.DeviceID != 2147483646 && !dev.IsDuplicated)
                {
                    accepted = true;
                }
            }

            return accepted;
        }

        private void SetSelectedDeviceParameters(IPnInterfaceBase pnInterface)
        {
            if (pnInterface != null)
            {
                // A new view model is created on each call, so any unsaved edits in the previous
                // DeviceConfiguration are dropped.
                this.DeviceConfiguration = new DeviceConfigurationViewModel(pnInterface, this.Topology, this.communicationManager, this.deviceIndicationManager);
                this.DeviceConfiguration.UseRouter = true;
                if (this.DeviceConfiguration.NetworkMask == IPAddress.Any.ToString())
                {
                    this.DeviceConfiguration.NetworkMask = "255.255.255.0";
                }
            }
        }

        /// <summary>
        /// Works only when the entered name differs from the device's current name. The user may
        /// decline, the prompt may be skipped, or nothing may change; each path ends with either
        /// SetCommand or DiscardChanges.
        /// </summary>
        private void SetDeviceName()
        {
            bool setDeviceName = true;

            IPnInterfaceBase selectedDevice = this.GetDeviceControl();

            if (selectedDevice != null && selectedDevice.DeviceName != this.DeviceConfiguration.NameOfStation)
            {
                if (this.showDeviceNameWarning)
                {
                    string title = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetDeviceNameTitle;
                    string msg = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetDeviceNameMsg;
                    // The checkbox answer only counts when the user answers Yes; a checked box
                    // then turns off later name prompts.
                    DorroroMessageBoxResult result = this.messageBoxService.ShowQuestion(title, msg, this.showDeviceNameWarning, MessageBoxImage.Asterisk, string.Empty);
                    if (result.Result == MessageBoxResult.Yes)
                    {
                        this.showDeviceNameWarning = !result.IsChecked;
                    }
                    else
                    {
                        setDeviceName = false;
                    }
                }

                if (setDeviceName)
                {
                    // Rechecked after the dialog, since the selection or configuration may have
                    // changed while it was open.
                    if (this.DeviceConfiguration != null && selectedDevice.DeviceName != this.DeviceConfiguration.NameOfStation)
                    {
                        // The flags make SetCommand write only the station name and leave the IP
                        // settings alone.
                        this.DeviceConfiguration.SetNameOfStation = true;
                        this.DeviceConfiguration.SetIpAddress = false;
                        this.DeviceConfiguration.SetCommand.Execute(null);
                    }
                }
                else
                {
                    this.DiscardChanges();
                }
            }
            else
            {
                this.DiscardChanges();
            }
        }

        /// <summary>
        /// Returns true without a dialog once the warning has been turned off. When a dialog is
        /// shown, Yes returns true and any other answer returns false.
        /// </summary>
        private bool SetIpConfirmation()
        {
            bool setIpAddresses = true;

            if (this.showIpWarning)
            {
                string title = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpTitle;
                string msg = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpMsg;
                string infoMsg = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListViewModel_SetIpInfoMsg;
                DorroroMessageBoxResult result = this.messageBoxService.ShowQuestion(title, msg, this.showIpWarning, MessageBoxImage.Asterisk, infoMsg);
                if (result.Result == MessageBoxResult.Yes)
                {
                    this.showIpWarning = !result.IsChecked;
                }
                else
                {
                    setIpAddresses = false;
                }
            }

            return setIpAddresses;
        }

        /// <summary>
        /// Mirrors SetDeviceName's flags: IP settings only, always through a router.
        /// </summary>
        private void SetIPConfiguration()
        {
            if (this.GetDeviceControl() != null && this.DeviceConfiguration != null)
            {
                this.DeviceConfiguration.SetNameOfStation = false;
                this.DeviceConfiguration.SetIpAddress = true;
                this.DeviceConfiguration.UseRouter = true;
                this.DeviceConfiguration.SetCommand.Execute(null);
            }
        }

        /// <summary>
        /// Rebuilding from the device's current values throws away unsaved edits; this is also the
        /// handler for UpdateConfiguration events.
        /// </summary>
        private void RefreshConfiguration(object parameter)
        {
            IPnInterfaceBase selectedDevice = this.GetDeviceControl();
            if (selectedDevice != null)
            {
                this.SetSelectedDeviceParameters(selectedDevice);
            }
        }

        /// <summary>
        /// A change to any of the three fields counts as a change. For example, only the gateway
        /// differing still leads to the prompt; all three equal leads to DiscardChanges.
        /// </summary>
        private void SetDeviceIpAddress()
        {
            IPnInterfaceBase selectedDevice = this.GetDeviceControl();

            if (selectedDevice != null)
            {
                // The network mask is read through IScannerPnInterfaceBase, so the active device
                // or interface must implement it.
                if (selectedDevice.IPAddress != this.DeviceConfiguration.IpAddress
                    || ((IScannerPnInterfaceBase)selectedDevice).NetworkMask != this.DeviceConfiguration.NetworkMask
                    || selectedDevice.GatewayIP != this.DeviceConfiguration.Gateway)
                {
                    if (this.SetIpConfirmation())
                    {
                        SetIPConfiguration();
                    }
                    else
                    {
                        this.DiscardChanges();
                    }
                }
                else
                {
                    this.DiscardChanges();
                }
            }
            else
            {
                this.DiscardChanges();
            }
        }

        private void DiscardChanges()
        {
            RefreshConfiguration(null);
            // Points the IM records back at the selected device, the same assignment the
            // SelectedDevice setter makes.
            this.ImRecords.Data.Device = this.SelectedDevice;
        }

        private void Initialize()
        {
            this.SelectedDevices = new ObservableCollection<IDevice>();
            this.IsHighlightUnlocked = true;

            // Each command ignores its parameter.
            this.SetDeviceNameCommand = new RelayCommand(p => this.SetDeviceName());
            this.SetDeviceIpAddressCommand = new RelayCommand(p => this.SetDeviceIpAddress());
            this.DiscardChangesCommand = new RelayCommand(p => this.DiscardChanges());

            this.ImRecords = new ImRecordsViewModel(communicationManager);

        }

        public void ShowIOCheck(IDevice device)
        {
            this.device = device;
            this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
            
            // The completion callback publishes the stored device once the workspace navigation
            // has finished.
            this.regionManager.RequestNavigate("WorkspaceRegion", "IoCheckWorkspace", (p) => this.SendDevice());
        }

        private void SetSearchResults(ShowSearchResultsEventArgs args)
        {
            // While the flag is clear, any selection change that these notifications cause
            // synchronously does not publish a topology highlight.
            this.IsHighlightUnlocked = false;
            this.Expression = args.Expression;
            this.SearchResults = args.SearchResults;
            this.IsHighlightUnlocked = true;
        }

        private void SendDevice()
        {
            this.eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(this.device);
        }

        private void HighlightDevice()
        {            
            this.eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Publish(this.SelectedDevice);                       
        }

        /// <summary>
        /// Selects the first device in the unfiltered collection whose ChassisId matches, enabling
        /// scrolling first; a device that is already selected is left as it is. For example, two
        /// devices with the same ChassisId select the earlier one.
        /// </summary>
        private void SelectDevice(IDevice highlightedDevice)
        {
            bool found = false;
            this.IsHighlightUnlocked = false;
            if (highlightedDevice != null && this.deviceCollection != null)
            {
                foreach (IDevice device in this.deviceCollection)
                {
                    if (!found && device.ChassisId == highlightedDevice.ChassisId)
                    {
                        if (this.SelectedDevice != null)
                        {
                            if (this.SelectedDevice != device)
                            {
                                this.IsScrollUnlocked = true;
                                this.SelectedDevice = device;
                            }
                        }
                        else
                        {
                            this.IsScrollUnlocked = true;
                            this.SelectedDevice = device;
                        }

                        found = true;
                    }
                }
            }
            else
            {
                // Reached with a null argument or no collection. The selection is cleared unless
                // it already equals the argument, so null with no selection changes nothing.
                if (highlightedDevice != this.SelectedDevice)
                {
                    this.SelectedDevice = null;
                }
            }

            this.IsHighlightUnlocked = true;
        }

        private void ReadPdRealDataRecord(IDevice device)
        {
            // Skipped in read-only mode; each request gets a new CommunicationTicket.
            if (device != null && !this.IsReadOnly)
            {
                this.communicationManager.GetDevicePdRealDataRecord(new CommunicationTicket(), device);
            }
        }

        private void ReadArDataRecords(object parameter)
        {
            if (this.deviceCollection != null)
            {
                // Iterates the raw collection, so devices hidden by DeviceFilter are requested
                // too, one request each.
                foreach (IDevice device in this.deviceCollection)
                {
                    this.communicationManager.GetDeviceArDataRecord(new CommunicationTicket(), (IPnInterfaceBase)device);
                }
            }
        }
    }
}
