/*
 * Drives an IO check of one device against a PCIOX server, from preparation through start,
 * monitoring and stop. InitializeIoCheck stores the controller network settings. LoadModules then
 * requests missing IM and base unit records and waits, through module and collection change
 * notifications, until both pending collections are empty; InitializeModules then loads IO data
 * and parameters and builds the module view models. Starting runs a chain of ticketed requests:
 * the device modules record, then the AR data record, and StartCommunication hands the settings to
 * the data processor only when no non-associative AR is present. State is shared with the state
 * manager and data manager, background callbacks are marshalled onto the dispatcher captured at
 * construction, and messages go to message boxes or, in API mode, to IoCheckEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using ModulesInterop;
using ModulesInterop.ModuleParameterAssignment.Domain;
using Prism.Events;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Domain;
using Dorroro.Domain.Builders;
using Dorroro.Domain.Utils;
using Dorroro.EventLogging;
using Dorroro.Gsdml;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Services;
using Dorroro.IoCheckerApplication.Properties;
using Dorroro.IoCheckerWrapper.Shared;
using Dorroro.IoModuleRanges;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Localization;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    ///     Class for managing IO check operations through the PCIOX server.
    /// </summary>
    public class IoCheckPcioxManager : ViewModelBase, IIoCheckPcioxManager
    {
        #region private

        private readonly ICommunicationManager communicationManager;
        private readonly IIoCheckerStateManager stateManager;
        private readonly IGsdmlManager gsdmlManager;
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly ITopologyManager topologyManager;
        private readonly IIoCheckDataManager dataManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly IEventLogger eventLogger;
        private readonly IAlarmLogger alarmLogger;
        /// <summary>
        /// Created in the constructor from the injected services. It does the exchange with the
        /// PCIOX server and is disposed by DisposeIoCheck.
        /// </summary>
        private readonly IoCheckerDataProcessor dataProcessor;
        private readonly IUnityContainer container;
        /// <summary>
        /// Captured from the thread that builds this object; communication, timer and weak-event
        /// callbacks use it to run their work on that thread.
        /// </summary>
        private new Dispatcher dispatcher;
        /// <summary>
        /// Backing field for IsCollectingData. LoadModules writes it directly while scanning
        /// modules, so the property change is raised once at the end.
        /// </summary>
        private bool isCollectingData;
        private bool isStopEnabled;
        private bool isStartEnabled;
        private bool updateView;
        /// <summary>
        /// Guards SubscribeEvents so the device and module-collection handlers are added at most
        /// once between removals.
        /// </summary>
        private bool deviceHandlerAdded;
        /// <summary>
        /// Set once the connection-lost message has been shown, so RunState changes report a
        /// missing device only once until it is seen again.
        /// </summary>
        private bool isDeviceMissing;
        private IDevice device;
        /// <summary>
        /// Fires every 5000 ms while enabled to request the diagnostic buffer; only
        /// StartDiagBufferUpdate enables it, and only for an online device.
        /// </summary>
        private readonly Timer diagBufferUpdateTimer;
        private InitDelegate initDelegate;
        /// <summary>
        /// Controller settings computed by SetControllerSettings and passed to the data processor
        /// when communication starts.
        /// </summary>
        private string adapterMacAddress;
        private string controllerIpAddress;
        private string controllerMask;
        private string controllerNameOfStation;
        private ObservableCollection<IoCheckerModule> modules;
        private bool isApi;
        /// <summary>
        /// Set by module collection changes outside API mode and consumed when a network scan
        /// finishes, which then offers to reload the device.
        /// </summary>
        private bool modulesChanged;
        private string oldAdapterMacAddress;
        /// <summary>
        /// Tickets identify this object's own requests, so the shared CommunicationFinished and
        /// CommunicationFailure events can be filtered to them.
        /// </summary>
        private CommunicationTicket deviceModulesTicket;
        private CommunicationTicket arTicket;
        /// <summary>
        /// UI culture used for the last parameter load; a different two-letter language makes
        /// LoadParameters rebuild the configuration records.
        /// </summary>
        private CultureInfo currentLanguage;
        private INetworkScannerManager networkScanner;
        private IIoTestModuleSettings ioTestModuleSettings;
        private string waitingMessage;
        /// <summary>
        /// Callback supplied to InitializeIoCheck and invoked at the end of InitializeModules.
        /// </summary>
        private Action onInitSuccess;
        /// <summary>
        /// Modules still waiting for an IM record. The collection's own ticket is used for their
        /// requests, and initialization completes once this and buModules are both empty.
        /// </summary>
        private ParalellCommunicationCollection<IModule> imModules = new ParalellCommunicationCollection<IModule>();
        /// <summary>
        /// Modules still waiting for a base unit record, filled only for the device IDs checked in
        /// LoadModules.
        /// </summary>
        private ParalellCommunicationCollection<IModule> buModules = new ParalellCommunicationCollection<IModule>();
        /// <summary>
        /// Named-pipe endpoint of the PCIOX server, handed to the processing data builder in
        /// StartCommunication.
        /// </summary>
        private const string DORRORO_PCIOX_SERVER_ENDPOINT = "net.pipe://localhost/DORRORO/PCIOX";

        #endregion private

        #region public

        /// <summary>
        /// Event for forwarding ioTestMessageArgs to GUI.
        /// </summary>
        public event EventHandler<IoCheckEventArgs> IoCheckEvent;

        #region properties

        /// <summary>
        /// In API mode, messages are raised through IoCheckEvent instead of message boxes, and
        /// module change prompts are suppressed. SetIoCheckMode keeps this and the state manager in
        /// step.
        /// </summary>
        public bool IsApi
        {
            get { return isApi; }
            set
            {
                isApi = value;
                this.OnPropertyChanged(nameof(IsApi));
            }
        }

        /// <summary>
        /// True while the data processor runs; set by StartCommunication and cleared on stop and on
        /// dispose.
        /// </summary>
        public bool UpdateView
        {
            get { return updateView; }
            set
            {
                updateView = value;
                this.OnPropertyChanged(nameof(UpdateView));
            }
        }

        /// <summary>
        /// Stop and start availability. ChangeInitState, called back by the data processor, sets
        /// the two as opposites.
        /// </summary>
        public bool IsStopEnabled
        {
            get { return isStopEnabled; }
            set
            {
                isStopEnabled = value;
                this.OnPropertyChanged(nameof(IsStopEnabled));
            }
        }
        public bool IsStartEnabled
        {
            get { return isStartEnabled; }
            set
            {
                isStartEnabled = value;
                this.OnPropertyChanged(nameof(IsStartEnabled));
            }
        }

        /// <summary>
        /// Busy indicator: true while records are awaited during initialization or while the start
        /// request chain runs.
        /// </summary>
        public bool IsCollectingData
        {
            get { return isCollectingData; }
            set
            {
                isCollectingData = value;
                OnPropertyChanged(nameof(IsCollectingData));
            }
        }

        /// <summary>
        /// Text shown while collecting data; set to the localized please-wait text at the start of
        /// InitializeIoCheck.
        /// </summary>
        public string WaitingMessage
        {
            get
            {
                return waitingMessage;
            }
            set
            {
                waitingMessage = value;
                OnPropertyChanged(nameof(WaitingMessage));
            }
        }

        public IDevice Device
        {
            get { return device; }
            set
            {
                device = value;
                this.OnPropertyChanged(nameof(Device));              
            }
        }

        /// <summary>
        /// After LoadModules this is the same collection instance as dataManager.Modules and
        /// dataProcessor.Modules, so all three see the same view models.
        /// </summary>
        public ObservableCollection<IoCheckerModule> Modules
        {
            get { return modules; }
            set
            {
                modules = value;
                this.OnPropertyChanged(nameof(Modules));               
            }
        }



        #endregion

        #region constructor

        /// <summary>
        /// Constructor for <see cref="IoCheckPcioxManager" />.
        /// </summary>
        /// <param name="communicationManager">Device communication interface.</param>
        /// <param name="stateManager">Iocheck state manager.</param>
        /// <param name="gsdmlManager">Manager for accessing right IO data.</param>
        /// <param name="adaptersManager">Manager for retrieving adapter data.</param>
        /// <param name="topologyManager">Manager for getting device topology.</param>
        /// <param name="dataManager">Manager for the IO check data.</param>
        /// <param name="eventAggregator">Event aggregator for composite events.</param>
        /// <param name="messageBoxService">A GUI interface for displaying alert popup messages</param>
        public IoCheckPcioxManager(ICommunicationManager communicationManager, IIoCheckerStateManager stateManager,
            IGsdmlManager gsdmlManager, INetworkAdaptersManager adaptersManager, ITopologyManager topologyManager,
            IIoCheckDataManager dataManager, IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IEventLogger eventLogger,
            IAlarmLogger alarmLogger, IUnityContainer container, IIoTestModuleSettings ioTestModuleSettings, INetworkScannerManager networkScanner)
        {
            // Dispatcher of the constructing thread; later Invoke calls marshal handlers onto it.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.communicationManager = communicationManager;
            this.stateManager = stateManager;
            this.gsdmlManager = gsdmlManager;
            this.adaptersManager = adaptersManager;
            this.topologyManager = topologyManager;
            this.dataManager = dataManager;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.eventLogger = eventLogger;
            this.alarmLogger = alarmLogger;
            this.container = container;
            IsStartEnabled = false;
            IsStopEnabled = false;
            modulesChanged = false;
            // The timer is created disabled and runs only after StartDiagBufferUpdate enables it.
            diagBufferUpdateTimer = new Timer(5000);
            diagBufferUpdateTimer.Elapsed += DiagBufferUpdateTimer_Elapsed;
            // Remember the UI culture so LoadParameters can detect a language change.
            currentLanguage = LanguageManager.Instance.CurrentUICulture;

            dataProcessor = new IoCheckerDataProcessor(this.eventAggregator, this.communicationManager,
                                                       this.stateManager, this.eventLogger, this.alarmLogger, ioTestModuleSettings);
            this.ioTestModuleSettings = ioTestModuleSettings;

            // ChangeInitState is registered as the data processor's init callback, which switches
            // start and stop availability; the field keeps the delegate referenced for this
            // object's lifetime.
            initDelegate = ChangeInitState;
            dataProcessor.RegisterCallbacks( initDelegate );

            this.networkScanner = networkScanner;
            // Scan completion is used to offer a reload when modules changed during the scan.
            networkScanner.StatusChanged += NetworkScannerStatusChanged;
            
            // Messages published by other components go through the same display-or-forward path
            // as local ones.
            this.eventAggregator.GetEvent<IoCheckMessageEvent>().Subscribe(ShowIoCheckMessage);
            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(UndoInitIoCheck);
            // Shutdown disposes the data processor through ShutdownDorroro.
            this.eventAggregator.GetEvent<ShutdownEvent>().Subscribe(_ => ShutdownDorroro());

            // Weak subscription, so the state manager does not keep this object alive; any
            // IsAREstablished change clears the busy indicator.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler
                                (this.stateManager, nameof(this.stateManager.PropertyChanged), StateManager_PropertyChanged);
        }
        #endregion constructor

        #region methods

        #region initalization
        /// <summary>
        ///     Command for initialization of the device and modules needed for IO check operations.
        /// </summary>
        public void InitializeIoCheck(IDevice device, Action onInitSuccess)
        {
         
            // Order matters: Device must be set before SetControllerSettings reads it, and
            // onInitSuccess before LoadModules, which may finish initialization synchronously and
            // call it.
            WaitingMessage = Resources.Msg_IoCheckerApplication_IoCheckManager_PleaseWait;

            Device = device;
            this.onInitSuccess = onInitSuccess;
            SetControllerSettings();
            LoadModules(device);
        }

        /// <summary>
        /// Returns success for any device; availability is checked later, inside LoadModules.
        /// </summary>
        public Result CanInitializeIoCheck(IDevice device)
        {
            return Result.Ok();
        }

        public void LoadModules(IDevice device)
        {
            // Reset the disconnect flag and lock the controls until InitializeModules unlocks
            // them.
            isDeviceMissing = false;
            stateManager.IsControlEnabled = false;
            if (CheckAvailability(device))
            {
                /*updates diagBuffere for initialization if not diagBuffereUpdateTimer doesnt start*/
                communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), device);
                // Fresh collections on each call, so pending work from an earlier device is not
                // counted.
                imModules = new ParalellCommunicationCollection<IModule>();
                buModules = new ParalellCommunicationCollection<IModule>();
                isCollectingData = false;
                // The first module in the device's list is never queued for a base unit record.
                var dAMo = device.Modules.FirstOrDefault();
                foreach (var module in device.Modules)
                {
                    // Base unit records are requested for device ID 783 from module index 2 on,
                    // and for every module of device ID 787; for example, on 783 the modules at
                    // indexes 0 and 1 are skipped.
                    bool isAdapterModuleOnPN_IO_S = (device.DeviceID == 783 && module.ModuleIndex > 1) || device.DeviceID == 787;
                    // Subscribe once per module if it is pending for either record;
                    // Module_PropertyChanged drops it from the matching collection when the answer
                    // arrives.
                    if (module.IMRecord == null && module.IsImRecordSupported || isAdapterModuleOnPN_IO_S && dAMo != module)
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(module, nameof(Module.PropertyChanged), Module_PropertyChanged);
                        isCollectingData = true;
                    }
                    if (module.IMRecord == null && module.IsImRecordSupported)
                    {

                        imModules.Add(module);
                    }
                    if (isAdapterModuleOnPN_IO_S && dAMo != module)
                    {

                        buModules.Add(module);
                    }
                 }

                // Subscribed before the requests are sent, so every removal from either collection
                // is seen; the handler completes initialization once both are empty.
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(imModules, nameof(imModules.CollectionChanged), ModuleProperties_CollectionChanged);
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(buModules, nameof(buModules.CollectionChanged), ModuleProperties_CollectionChanged);
                //Load all IM records needed for initialization
                foreach (var module in imModules)
                {
                    communicationManager.GetModuleImRecord(imModules.Ticket, device,
                      module, false);
                }
                foreach (var baseModule in buModules)
                {
                    communicationManager.GetModuleBaseUnitRecord(buModules.Ticket, device,
                      baseModule);
                }
                // Nothing pending: initialization completes right away, synchronously.
                if (!isCollectingData)
                {
                    InitializeModules();
                }
                // Publish the flag once. True means initialization finishes later, from
                // ModuleProperties_CollectionChanged.
                IsCollectingData = isCollectingData;
            }
            else
            {
                // Unavailable device: only a warning is shown and no initialization happens, so
                // start stays disabled.
                var title = Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotPossibleTitle;
                var message = Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotPossibleMsg;
                ShowIoCheckMessage(new IoCheckEventArgs(device, title, message, EventSeverity.Warning, IoTestMessageType.WatchdogIsActive));
            }
        }

        /// <summary>
        /// Check device availabilty
        /// </summary>
        /// <param name="device">device to check</param>
        /// <returns>availability</returns>
        private bool CheckAvailability(IDevice device)
        {
            var isAvailable = false;
            if (device != null &&
                device.IsIOCheckAvailable &&
                !device.RunState.HasFlag(DeviceTopologyState.Missing) &&
                !string.IsNullOrEmpty(device.DeviceName) &&
                device.IPAddress != "0.0.0.0" &&
                device.NetworkMask != "0.0.0.0" &&
                device.Modules != null &&
                device.Modules.Count > 0 &&
                device.IsGSDMLAvailable)
            {
                isAvailable = true;
            }
            return isAvailable;
        }

        private void SetControllerSettings()
        {
            var currentDevice = Device;
            if (currentDevice != null)
            {
                // The controller takes an address in the device's subnet that the online topology
                // reports as unused.
                var ipAddress = topologyManager.OnlineTopology.FindUnusedIpAddress(currentDevice.IPAddress, currentDevice.NetworkMask);
                var macAddress = adaptersManager.SelectedAdapter.MacAddress;
                // The adapter MAC is split into two-character word groups joined by hyphens; for
                // example, 001B21AABBCC becomes 00-1B-21-AA-BB-CC.
                var formattedMacAddress = string.Join("-", Regex.Matches(macAddress, @"\w{2}").Cast<Match>());
                adapterMacAddress = formattedMacAddress;
                controllerIpAddress = ipAddress;
                controllerMask = currentDevice.NetworkMask;
                // The station name is empty when the topology has no PC entry.
                controllerNameOfStation = topologyManager.OnlineTopology.DorroroPC?.NameOfStation ?? string.Empty;
            }
        }

        private void LoadIOData(IDevice device)
        {
            var manufacturerId = device.ManufacturerIDString;
            var deviceId = device.DeviceIDString;
            foreach (var module in device.Modules)
            {
                // Modules without GSDML keep their existing IoDataInfo.
                if (module.IsGSDMLAvailable)
                {
                    foreach (var submodule in module.Submodules)
                    {
                        // Ident number as 0x plus eight uppercase hex digits; for example, 26
                        // gives 0x0000001A.
                        var submoduleIdentNumber = "0x" + submodule.SubmoduleIdentNumber.ToString("X8");
                        // Without a selected virtual submodule item, a new empty one is passed.
                        var virtualSubmoduleItem = module.SelectedVirtualSubmoduleItem ?? new VirtualSubmoduleItems();
                        var ioData = gsdmlManager.GetModuleIOData(manufacturerId, deviceId, PublicExtensions.ParseModuleIdentNumber(module.ModuleIdentNumber),
                            submoduleIdentNumber, module.OrderNumber, submodule.SubslotNumber, virtualSubmoduleItem);
                        submodule.IoDataInfo = ioData;
                    }
                }
            }
        }

        private void LoadParameters(IDevice device)
        {
            var manufacturerId = device.ManufacturerIDString;
            var deviceId = device.DeviceIDString;
            var languageChanged = false;
            var uiCulture = LanguageManager.Instance.CurrentUICulture;
            // Only two-letter language codes are compared, so switching from en-US to en-GB does
            // not count as a change.
            if (!currentLanguage.TwoLetterISOLanguageName.Equals(uiCulture.TwoLetterISOLanguageName))
            {
                languageChanged = true;
                currentLanguage = uiCulture;
            }
            foreach (var module in device.Modules)
            {
                // Records are rebuilt when they are absent or empty, or for every module after a
                // language change; otherwise loaded or edited values are kept.
                if (module.ConfigurationRecords == null || !module.ConfigurationRecords.Records.Any() || languageChanged)
                {
                    // Rebuilding clears the module type selection along with the old records.
                    module.IsModuleTypeSelected = false;
                    module.ConfigurationRecords = new ModuleConfigurationRecords();
                    module.ConfigurationRecords.ModuleIndex = module.ModuleIndex;
                    module.ConfigurationRecords.ModuleIdentNumber = module.ModuleIdentNumber;
                    module.ConfigurationRecords.ModuleDescription = module.ModuleDesc;
                    if (module.IsGSDMLAvailable && module.Submodules.Any())
                    {
                        var virtualSubmoduleItem = module.SelectedVirtualSubmoduleItem ?? new VirtualSubmoduleItems();
                        foreach (var submodule in module.Submodules)
                        {
                            var parameters = gsdmlManager.GetModuleParameters(manufacturerId, deviceId, PublicExtensions.ParseModuleIdentNumber(module.ModuleIdentNumber),
                                submodule.SubmoduleIdentNumber, module.OrderNumber, virtualSubmoduleItem);
                            if (parameters != null)
                            {
                                submodule.ConfigurationRecords = new ModuleConfigurationRecords();
                                // Each record goes into both the submodule's and the module's
                                // collection, so the module gathers the records of all its
                                // submodules. FRecord is overwritten per submodule, leaving the
                                // last one's value.
                                foreach (var record in parameters.Records)
                                {
                                    submodule.ConfigurationRecords.Records.Add(record);
                                    module.ConfigurationRecords.Records.Add(record);
                                }
                                submodule.ConfigurationRecords.FRecord = parameters.FRecord;
                                module.ConfigurationRecords.FRecord = parameters.FRecord;
                            }
                            // For safety modules, only the first submodule is processed.
                            if (module.Category == ModuleCategory.SafetyModule)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The work is marshalled to the dispatcher, so collection changes and the
            // InitializeModules they can trigger run there.
            dispatcher.Invoke(() =>
            {
                // Any change of IM support or of the IM record ends the wait for the IM record.
                if (e.PropertyName == nameof(IModule.IsImRecordSupported) || e.PropertyName == nameof(IModule.IMRecord))
                {
                    IModule changedModule = sender as Module;
                    if (changedModule != null)
                    {
                        // One subscription serves both pending collections, so it is removed only
                        // when the module no longer waits for a base unit record.
                        if (!buModules.Contains(changedModule))
                        {
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(changedModule, nameof(INotifyPropertyChanged.PropertyChanged), Module_PropertyChanged);
                        }
                        // Removal raises CollectionChanged, which may complete initialization.
                        imModules.Remove(changedModule);
                    }
                }
                // A change of HasWhiteBaseUnit ends the wait for the base unit record.
                if (e.PropertyName == nameof(IModule.HasWhiteBaseUnit))
                {
                    IModule changedModule = sender as Module;
                    if (changedModule != null)
                    {
                        if (!imModules.Contains(changedModule))
                        {
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(changedModule, nameof(INotifyPropertyChanged.PropertyChanged), Module_PropertyChanged);
                        }
                        buModules.Remove(changedModule);
                    }
                }
            });
        }

        private void ModuleProperties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dispatcher.Invoke(() =>
            {
                // Fires for changes in either collection. Only when both are empty are the
                // handlers removed and initialization completed, with the handlers removed first.
                if (imModules != null && !imModules.Any() && buModules != null && !buModules.Any())
                {
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(imModules, nameof(imModules.CollectionChanged), ModuleProperties_CollectionChanged);
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(buModules, nameof(buModules.CollectionChanged), ModuleProperties_CollectionChanged);
                    InitializeModules();
                }
            });
        }

        private void InitializeModules()
        {
            // Steps run in order: submodule actions, IO data (only if not yet loaded), parameters
            // and their assignment, then view models built from the data manager's device.
            InitializeSubmodules();
            if (!device.IODataLoaded)
            {
                LoadIOData(device);
            }
            LoadParameters(Device);
            InitializeParameters();
            // LoadModules below does nothing unless the data manager holds a device.
            dataManager.Device = Device;
            LoadModules();
            SetControllerSettings();
            // Initialization ends with start enabled, the AR flagged as not established and the
            // controls unlocked, then the caller's success callback.
            IsStartEnabled = true;
            stateManager.IsAREstablished = false;
            stateManager.IsControlEnabled = true;
            IsCollectingData = false;
            // Invoked without a null check, so InitializeIoCheck must have stored the callback
            // beforehand.
            onInitSuccess();
        }

        private void InitializeSubmodules()
        {
            foreach (var module in Device.Modules)
            {
                // Each module gets the configured submodule initialization actions.
                ioTestModuleSettings.SubmoduleInitializationActions.PerformActions(Device, module);
            }
        }

        private void InitializeParameters()
        {
            foreach (var module in Device.Modules)
            {
                // Parameter assignment per module runs after LoadParameters has built the records.
                ioTestModuleSettings.ParameterInitialization.AssignParameters(new ParameterCommonData(Device, module));
            }
        }

        private void LoadModules()
        {
            if (dataManager.Device != null)
            {
                // Device handlers come off before Device may be replaced, and go back on the new
                // device afterwards.
                SubscribeEvents(false);
                if (stateManager.IsAREstablished)
                {
                    // A running AR is stopped before the view models are rebuilt.
                    StopIoCheck(null);
                }
                stateManager.IsIOCheckEnabled = false;
                Device = dataManager.Device;
                // CreateModuleViewModels replaces dataManager.Modules; that new instance is then
                // shared with the data processor and the Modules property.
                CreateModuleViewModels();
                dataProcessor.Modules = dataManager.Modules;
                Modules = dataManager.Modules;
                dataManager.SelectedModule = dataManager.Modules.FirstOrDefault();
                SubscribeEvents(true);
                StartDiagBufferUpdate();
                // Fail-safe mode is reported if any module is fail-safe.
                stateManager.IsFailSafe = Modules.Any(p => p.Module.IsFailSafe);
            }
        }

        private void CreateModuleViewModels()
        {
            // Works on a ToList snapshot. Old view models whose module left the device, and empty
            // slot entries, drop their handlers before the collection is replaced.
            foreach (var ioModule in dataManager.Modules.ToList())
            {
                if (!Device.Modules.Contains(ioModule.Module) || ioModule.Category == IoCheckerModuleCategory.EmptySlot)
                {
                    ioModule.RemoveAllHandlers();
                }
            }
            dataManager.Modules = new ObservableCollection<IoCheckerModule>();
            if (Device.Modules.Count > 0)
            {
                var orderedModules = Device.Modules.OrderBy(p => p.ModuleIndex);
                var rangeParser = gsdmlManager.RangeParser;
                // slotIndex starts at the lowest module index and tracks the next expected slot.
                var slotIndex = orderedModules.First().ModuleIndex;
                var serverModuleFound = false;
                var isInFailSafeGroup = false;
                foreach (var module in orderedModules)
                {
                    // Head module rule: for device ID 786, the module at index 1; otherwise the
                    // module at index 0, except on device IDs 4099 and 4098 and except for a power
                    // module.
                    var isHeadOnSlotOne = Device.DeviceID == 786 && module.ModuleIndex == 1;
                    var isHeadOnSlotZero = Device.DeviceID != 786 && module.ModuleIndex == 0;
                    var hasHeadOnSlotZero = Device.DeviceID != 4099 && Device.DeviceID != 4098;
                    var isHeadModule = isHeadOnSlotOne || isHeadOnSlotZero && hasHeadOnSlotZero && module.Category != ModuleCategory.PowerModule;
                    IoCheckerModule ioModule;
                    if (Device.DeviceID != 788)
                    {
                        // Gaps between module indexes are filled with empty slot modules, only
                        // below index 128, only until a server module is found, and never for
                        // device ID 788. For example, indexes 0, 1 and 4 give modules 0 and 1,
                        // empty slots 2 and 3, then 4.
                        for (; slotIndex != module.ModuleIndex && slotIndex < 128 && !serverModuleFound; slotIndex++)
                        {
                            IModule emptyModule = new Module();
                            emptyModule.Submodules.Add(new Submodule());
                            emptyModule.ModuleIndex = slotIndex;
                            emptyModule.ModuleName = Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            emptyModule.ModuleDesc = Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            ioModule = new IoCheckerModule(Device, emptyModule, stateManager, eventAggregator, container, ioTestModuleSettings);
                            dataManager.Modules.Add(ioModule);
                        }
                    }
                    // A module already in the collection is not added twice.
                    if (dataManager.Modules.All(p => p.Module != module))
                    {
                        ioModule = new IoCheckerModule(Device, module, isHeadModule, rangeParser, stateManager, eventLogger, eventAggregator, container, gsdmlManager, ioTestModuleSettings);
                        dataManager.Modules.Add(ioModule);
                        if (!serverModuleFound && ioModule.Category == IoCheckerModuleCategory.ServerModule)
                        {
                            serverModuleFound = true;
                        }
                        // A fail-safe group opens at a fail-safe power module and closes at a
                        // module with a white base unit. The closing check runs first, so a
                        // fail-safe power module with a white base unit still opens a new group.
                        // Terminators never count as members.
                        if (isInFailSafeGroup && module.HasWhiteBaseUnit)
                        {
                            isInFailSafeGroup = false;
                        }
                        if (ioModule.Category == IoCheckerModuleCategory.PowerModule && module.IsFailSafe)
                        {
                            isInFailSafeGroup = true;
                        }
                        ioModule.IsInFailSafeGroup = isInFailSafeGroup && !ioModule.IsTerminator;
                    }
                    slotIndex++;
                }
                // The final order is by module index.
                dataManager.Modules = new ObservableCollection<IoCheckerModule>(dataManager.Modules.OrderBy(p => p.Module.ModuleIndex));
                // For devices listed as having a terminator, a missing server module produces a
                // warning, but the modules still count as loaded.
                if (ExtraTreatment.DevicesWithTerminator.Contains(Device.DeviceID))
                {
                    if (dataManager.Modules.FirstOrDefault(p => p.Category == IoCheckerModuleCategory.ServerModule) == null)
                    {
                        var deviceName = !string.IsNullOrEmpty(Device.DeviceName) ? DeviceNameConverter.GetOriginalDeviceName(Device.DeviceName) : string.Empty;
                        var title = Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleTitle;
                        var message = string.Format(Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleMsg, deviceName);
                        ShowIoCheckMessage(new IoCheckEventArgs(dataManager.Device, title, message, EventSeverity.Warning, IoTestMessageType.MissingServerModule));
                    }
                }
                dataManager.AreModulesLoaded = true;
            }
        }
        #endregion initialization

        #region undoNDomainRelaseing
        public void DisposeIoCheck()
        {
            // Disposing the data processor ends server communication, and UpdateView is cleared
            // for the view.
            dataProcessor.Dispose();
            UpdateView = false;
        }

        public void DisposeIoCheckAsync()
        {
            // Fire and forget: the call returns before disposal completes, and any exception stays
            // in the task.
            Task.Factory.StartNew(() => DisposeIoCheck());
        }

        public void UndoInitIoCheck(bool undoInit)
        {
        }

        public void ShutdownDorroro()
        {
            // Reached through the ShutdownEvent subscription made in the constructor.
            DisposeIoCheck();
        }
        #endregion undoNDomainRelaseing
         
        #region fileProcessor

        /// <summary>
        /// Load parameterized modules from file.
        /// Update device modules with new parameters.
        /// </summary>
        /// <param name="path"></param>
        public void LoadParameters(string path)
        {
            // Without a device, or with a missing file, a parameterization-failed error is shown;
            // as an Error, it also runs ResetAfterError.
            if (Device != null && File.Exists(path))
            {
                // Modules read from the file are matched to device modules by both ident number
                // and index; unmatched ones are ignored.
                var deviceModules = Device.LoadModuleParameters(path);

                foreach (var parameterModule in deviceModules)
                {
                    foreach (var module in Device.Modules)
                    {
                        if (module.ModuleIdentNumber == parameterModule.ModuleIdentNumber &&
                            parameterModule.ModuleIndex == module.ModuleIndex)
                        {
                            AssignParameters(module, parameterModule);
                        }
                    }
                }
            }
            else
            {
                var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ParametrizationFailedTitle;
                var message = Resources.Msg_IoCheckerApplication_IoCheckManager_ParametrizationFailedMsg;
                var infoArgs = new IoCheckEventArgs(this.dataManager.Device, title, message,
                    EventSeverity.Error, IoTestMessageType.ParameterizationFailed);
                ShowIoCheckMessage(infoArgs);
            }
        }

        private void AssignParameters(IModule module, IModule parameterModule)
        {
            foreach (var record in parameterModule.ConfigurationRecords.Records)
            {
                // Single requires exactly one device record with the same index for every record
                // in the file, and throws otherwise. Parameters are matched by text ID, and
                // unknown ones are skipped.
                var moduleRecord = module.ConfigurationRecords.Records.Single(r => r.Index == record.Index);
                foreach (var parameter in record.Parameters)
                {
                    var moduleParameter = moduleRecord.Parameters.FirstOrDefault(p => p.TextId == parameter.TextId);
                    if (moduleParameter != null)
                    {
                        moduleParameter.Value = parameter.Value;
                    }
                }
            }
        }
        #endregion fileProcessor

        #region commands

        public void StartIoCheck(object parameter)
        {
            // Start command entry; the parameter is not used.
            InitIoCheck();
        }

        public void InitIoCheck()
        {
            // Nothing happens unless the state manager's confirmation succeeds.
            if (stateManager.RequestConfirmation())
            {
                // A device flagged Missing gets the connection-lost message instead of a request.
                if (dataManager.Device.RunState.HasFlag(DeviceTopologyState.Missing))
                {
                    ShowDisconnectedMessage();
                    return;
                }
                if (IsStartEnabled)
                {
                    // Step one of the start chain: subscribe to the shared completion events on
                    // the dispatcher thread, then request the modules record for the first module
                    // under a new ticket.
                    IsCollectingData = true;
                    deviceModulesTicket = new CommunicationTicket();
                    dispatcher.Invoke(() =>
                    {
                        communicationManager.CommunicationFailure += CommunicationManager_CommunicationFailure;
                        communicationManager.CommunicationFinished += CommunicationManager_CommunicationFinished;
                    });
                    communicationManager.GetDeviceModulesRecord(deviceModulesTicket, Device, Device.Modules.First());
                    return;
                }
                // Start not enabled yet: a not-ready warning is shown instead.
                var title = Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotReadyTitle;
                var message = Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotReadyMsg;
                ShowIoCheckMessage(new IoCheckEventArgs(dataManager.Device, title, message, EventSeverity.Warning, IoTestMessageType.WatchdogIsActive));
            }
        }

        private uint ParseModuleIdentNumber(Dorroro.Domain.IModule module)
        {
            var result = 0u;
            if (!string.IsNullOrEmpty(module.ModuleIdentNumber) && module.ModuleIdentNumber.Length > 2)
            {
                uint.TryParse(module.ModuleIdentNumber.Substring(2), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result);
            }
            return result;
        }

        /// <summary>
        /// Only the answer to this object's AR data request is handled; success and failure both
        /// continue in ProcessArResponse.
        /// </summary>
        private void ArState_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            if (arTicket == e.Ticket && e.OperationType == Operation.GetDeviceArDataRecord)
            {
                dispatcher.Invoke(() => ProcessArResponse());
            }
        }

        private void ArState_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            if (arTicket == e.Ticket && e.OperationType == Operation.GetDeviceArDataRecord)
            {
                dispatcher.Invoke(() => ProcessArResponse());
            }
        }

        private void ProcessArResponse()
        {
            dispatcher.Invoke(() =>
            {
                // Unsubscribe first, so AR answers to later requests from elsewhere are not
                // processed here.
                communicationManager.CommunicationFailure -= ArState_CommunicationFailure;
                communicationManager.CommunicationFinished -= ArState_CommunicationFinished;
            });
            // Communication starts only if every AR on the device is associative, or there is
            // none. Otherwise the first other AR's initiator station is named in a warning and the
            // busy indicator is cleared.
            if (!Device.ArConnections.Any(p => p.Type != ArTypes.ArAssociative))
            {
                StartCommunication();
                return;
            }
            var arConnection = Device.ArConnections.FirstOrDefault(p => p.Type != ArTypes.ArAssociative);
            var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ArConnectedTitle;
            var message = string.Format(Resources.Msg_IoCheckerApplication_IoCheckManager_ArConnectedMsg,
                DeviceNameConverter.GetOriginalDeviceNameWithoutValidation(arConnection.InitiatorStationName));
            ShowIoCheckMessage(new IoCheckEventArgs(Device, title, message, EventSeverity.Warning, IoTestMessageType.ArConnected));
            IsCollectingData = false;
        }

        /// <summary>
        /// Step two: when the modules record arrives, swap these handlers for the AR handlers and
        /// request the AR data record under a new ticket.
        /// </summary>
        private void CommunicationManager_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            if (deviceModulesTicket == e.Ticket && e.OperationType == Operation.GetDeviceModulesRecord)
            {
                dispatcher.Invoke(() =>
                {
                    communicationManager.CommunicationFailure -= CommunicationManager_CommunicationFailure;
                    communicationManager.CommunicationFinished -= CommunicationManager_CommunicationFinished;
                    arTicket = new CommunicationTicket();
                    communicationManager.CommunicationFailure += ArState_CommunicationFailure;
                    communicationManager.CommunicationFinished += ArState_CommunicationFinished;
                    communicationManager.GetDeviceArDataRecord(arTicket, Device);
                });
            }
        }

        /// <summary>
        /// A failed modules record ends the chain with the connection-lost message.
        /// </summary>
        private void CommunicationManager_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            if (deviceModulesTicket == e.Ticket && e.OperationType == Operation.GetDeviceModulesRecord)
            {
                dispatcher.Invoke(() =>
                {
                    communicationManager.CommunicationFailure -= CommunicationManager_CommunicationFailure;
                    communicationManager.CommunicationFinished -= CommunicationManager_CommunicationFinished;
                    IsCollectingData = false;
                    ShowDisconnectedMessage();
                });
            }
        }

        /// <summary>
        /// Also sets the check state to Clear, which StopIoCheck then keeps instead of switching to
        /// Stopped.
        /// </summary>
        private void ShowDisconnectedMessage()
        {
            isDeviceMissing = true;
            var deviceName = !string.IsNullOrEmpty(Device.DeviceName) ? DeviceNameConverter.GetOriginalDeviceName(Device.DeviceName) : string.Empty;
            var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostTitle;
            var message = string.Format(Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostMsg, deviceName, Device.ChassisId);
            ShowIoCheckMessage(new IoCheckEventArgs(Device, title, message, EventSeverity.Error, IoTestMessageType.ConnectionLost));
            stateManager.State = IOCheckState.Clear;
        }

        private void StartCommunication()
        {
            IsStopEnabled = false;
            stateManager.IsControlEnabled = false;
            dispatcher.Invoke(() =>
            {
                // Remove then add, so repeated starts leave a single subscription.
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(stateManager, nameof(INotifyPropertyChanged.PropertyChanged), StateManagerArEstablished_PropertyChanged);
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(stateManager, nameof(INotifyPropertyChanged.PropertyChanged), StateManagerArEstablished_PropertyChanged);
            });
            // Ranges are resolved, and fail-safe modules are disabled when fail-safe use is off.
            UpdateModuleState(true);
            eventLogger.ClearEvents();
            stateManager.IsAREstablished = false;
            dataProcessor.Device = Device;
            oldAdapterMacAddress = adapterMacAddress;
            // The settings from SetControllerSettings, the pipe endpoint and the fail-safe choice
            // form the processing data.
            var processingDataBuilder = new IoCheckerProcessingDataBuilder
            {
                NameOfStation = controllerNameOfStation,
                IpAddress = controllerIpAddress,
                MacAddress = adapterMacAddress,
                Mask = controllerMask,
                PcioxEndpointAddress = DORRORO_PCIOX_SERVER_ENDPOINT,
                UseFailSafe = stateManager.UseFailSafe
            };
            UpdateView = true;
            stateManager.IsRunning = true;
            stateManager.State = IOCheckState.Running;
            // IO check stays enabled during the run only in API mode.
            stateManager.IsIOCheckEnabled = IsApi;
            // The processor is started last, after the state manager already reports running.
            dataProcessor.Start(processingDataBuilder.Build());
        }

        public void StopIoCheck(object parameter)
        {
            // Acts only if stop is enabled or an AR is established; the processor itself is
            // stopped only if the state manager reports running.
            if (IsStopEnabled || stateManager.IsAREstablished)
            {
                // Passing false re-enables all modules and skips range resolution.
                UpdateModuleState(false);
                stateManager.IsControlEnabled = false;
                IsStartEnabled = false;
                if (stateManager.IsRunning)
                {
                    dispatcher.Invoke(() =>
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(stateManager, nameof(INotifyPropertyChanged.PropertyChanged), StateManagerArEstablished_PropertyChanged);
                    });
                    dataProcessor.Stop();
                    UpdateView = false;
                    stateManager.IsRunning = false;
                    stateManager.IsAREstablished = false;
                    foreach (var ioModule in Modules)
                    {
                        ioModule.OperationState = ModuleState.Stopped;
                    }
                    // A Clear state, set after a lost connection, is kept.
                    if (stateManager.State != IOCheckState.Clear)
                    {
                        stateManager.State = IOCheckState.Stopped;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed only while a test runs. An established AR clears the busy indicator. A lost
        /// AR while start is disabled stops the test, enabling stop first so StopIoCheck passes its
        /// guard, and then warns that the device is offline.
        /// </summary>
        private void StateManagerArEstablished_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IIoCheckerStateManager.IsAREstablished))
            {
                dispatcher.Invoke(() =>
                {
                    if (stateManager.IsAREstablished)
                    {
                        IsCollectingData = false;
                    }
                    if (!stateManager.IsAREstablished && !IsStartEnabled)
                    {
                        IsStopEnabled = true;
                        IsStartEnabled = true;
                        StopIoCheck(null);
                        var deviceName = !string.IsNullOrEmpty(Device.DeviceName) ? DeviceNameConverter.GetOriginalDeviceName(Device.DeviceName) : string.Empty;
                        var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostTitle;
                        var message = string.Format(Resources.Msg_IoCheckerApplication_IoCheckManager_DeviceIsOfflinetMsg, deviceName, Device.ChassisId);
                        ShowIoCheckMessage(new IoCheckEventArgs(Device, title, message, EventSeverity.Warning, IoTestMessageType.DeviceOffline));
                    }
                });
            }
        }

        /// <summary>
        /// Constructor subscription: any change of IsAREstablished clears the busy indicator,
        /// whatever its new value.
        /// </summary>
        private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IIoCheckerStateManager.IsAREstablished))
            {
                IsCollectingData = false;
            }
        }

        /// <summary>
        /// A module is disabled only when starting with it fail-safe and fail-safe use off;
        /// stopping always sets IsDisabled to false.
        /// </summary>
        private void UpdateModuleState(bool startIoTest)
        {
            foreach (var ioModule in dataManager.Modules)
            {
                if (startIoTest)
                {
                    ioModule.ResolveRanges();
                }
                ioModule.IsDisabled = startIoTest && ioModule.Module.IsFailSafe && !stateManager.UseFailSafe;
            }
        }

        /// <summary>
        /// Callback from the data processor: the controls are unlocked, and stop and start are set
        /// as opposites.
        /// </summary>
        private void ChangeInitState(bool isInitialized)
        {
            stateManager.IsControlEnabled = true;
            IsStopEnabled = isInitialized;
            IsStartEnabled = !isInitialized;
        }

        /// <summary>
        /// After an error with stop enabled or an AR up, the test is stopped and the buttons return
        /// to the not-initialized state. Otherwise, only a PCIOX error during a run does the same,
        /// forcing stop enabled so StopIoCheck acts. Both paths leave start enabled.
        /// </summary>
        private void ResetAfterError(bool isPcioxError)
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(stateManager, nameof(INotifyPropertyChanged.PropertyChanged), StateManagerArEstablished_PropertyChanged);
            if (IsStopEnabled || stateManager.IsAREstablished)
            {
                StopIoCheck(null);
                ChangeInitState(false);
                IsCollectingData = false;
                return;
            }
            if (stateManager.IsRunning && isPcioxError)
            {
                IsStopEnabled = true;
                StopIoCheck(null);
                IsCollectingData = false;
                ChangeInitState(false);
            }
        }

        /// <summary>
        /// Besides the mode, IO check is re-enabled in the state manager.
        /// </summary>
        public void SetIoCheckMode(bool isApi)
        {
            IsApi = isApi;
            stateManager.IsApi = isApi;
            stateManager.IsIOCheckEnabled = true;
        }

        #endregion commands

        #region events

        /// <summary>
        /// Passing true adds the device and module-collection handlers once; passing false removes
        /// them regardless and resets the guard. Does nothing without a device.
        /// </summary>
        public void SubscribeEvents(bool addHandler)
        {
            if (Device != null)
            {
                if (addHandler)
                {
                    if (!deviceHandlerAdded)
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Device, nameof(INotifyPropertyChanged.PropertyChanged), Device_PropertyChanged);
                        WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(Device.Modules, nameof(INotifyCollectionChanged.CollectionChanged), Modules_CollectionChanged);
                        deviceHandlerAdded = true;
                    }
                }
                else
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Device, nameof(INotifyPropertyChanged.PropertyChanged), Device_PropertyChanged);
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(Device.Modules, nameof(INotifyCollectionChanged.CollectionChanged), Modules_CollectionChanged);
                    deviceHandlerAdded = false;
                }
            }
        }

        /// <summary>
        /// After a scan that changed modules, the user is asked whether to reload; Yes republishes
        /// the device through SendDeviceToIoCheckEvent.
        /// </summary>
        private void NetworkScannerStatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            if (e.State == DorroroState.ScanFinished && modulesChanged)
            {
                modulesChanged = false;
                var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedTitle;
                var message = Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedMsg;
                if (messageBoxService.ShowWarningQuestion(title, message, false).Result == MessageBoxResult.Yes)
                {
                    eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(Device);
                }
            }
        }

        /// <summary>
        /// Outside API mode, a change to the device's module collection is only recorded here; the
        /// question waits for the scan to finish.
        /// </summary>
        private void Modules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dispatcher.Invoke(() =>
            {
                if (!IsApi)
                {
                    modulesChanged = true;
                }
            });
        }

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Missing run state shows the connection-lost message once, outside API mode. Any
            // other state clears the flag, so a later loss is reported again.
            if (e.PropertyName == nameof(IDevice.RunState))
            {
                dispatcher.Invoke(() =>
                {
                    if (Device.RunState.HasFlag(DeviceTopologyState.Missing))
                    {
                        if (!IsApi && !isDeviceMissing)
                        {
                            isDeviceMissing = true;
                            ShowDisconnectedMessage();
                        }
                    }
                    else
                    {
                        isDeviceMissing = false;
                    }
                });
            }
            // Replacing the Modules property asks at once, without waiting for a scan.
            if (e.PropertyName == nameof(IDevice.Modules))
            {
                dispatcher.Invoke(() =>
                {
                    if (!IsApi)
                    {
                        var title = Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedTitle;
                        var message = Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedMsg;
                        if (messageBoxService.ShowWarningQuestion(title, message, false).Result == MessageBoxResult.Yes)
                        {
                            eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(Device);
                        }
                    }
                });
            }
        }

        private void ShowIoCheckMessage(IoCheckEventArgs args)
        {
            try
            {
                // An empty message marks a PCIOX error report.
                var isPcioxError = string.IsNullOrEmpty(args.Message);
                if (!IsApi)
                {
                    // Outside API mode, such a report is logged as fatal with the numeric and
                    // named exit code, and the throw is caught by the catch below, so no box is
                    // shown.
                    if (isPcioxError)
                    {
                        var errorText = "PCIOX ERROR - exited with code " + ((int)args.ExitCode).ToString() + " {" + args.ExitCode.ToString() + "}";
                        DorroroLogger.Fatal(errorText);
                        throw new ArgumentException(errorText);
                    }
                    switch (args.Severity)
                    {
                        case EventSeverity.Information:
                            messageBoxService.ShowInformation(args.Title, args.Message);
                            break;
                        case EventSeverity.Warning:
                            messageBoxService.ShowWarning(args.Title, args.Message);
                            break;
                        // Errors also reset the test through ResetAfterError.
                        case EventSeverity.Error:
                            messageBoxService.ShowError(args.Title, args.Message);
                            ResetAfterError(isPcioxError);
                            break;
                    }
                }
                else
                {
                    // API mode: nothing is shown, and the args, including PCIOX error reports, go
                    // to IoCheckEvent subscribers.
                    IoCheckEvent?.Invoke(this, args);
                }
            }
            catch (ArgumentException)
            {
            }
        }

        #endregion events

        #region diagnostics

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so the request is sent from there.
        /// </summary>
        private void DiagBufferUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ReadDiagnosticBuffer();
        }

        public void SetDiagBufferState(bool start)
        {
            // True starts polling; false stops it.
            if (start)
            {
                StartDiagBufferUpdate();
                return;
            }
            StopDiagBufferUpdate();
        }

        private void StartDiagBufferUpdate()
        {
            // Polling runs only for an online device and begins with one immediate read; otherwise
            // the timer is switched off.
            if (Device != null && Device.IsOnline)
            {
                diagBufferUpdateTimer.Enabled = true;
                ReadDiagnosticBuffer();
                return;
            }
            diagBufferUpdateTimer.Enabled = false;
        }

        private void StopDiagBufferUpdate()
        {
            diagBufferUpdateTimer.Enabled = false;
        }

        private void ReadDiagnosticBuffer()
        {
            if (Device != null)
            {
                // Each read uses a new ticket, and no handler here waits for the answer.
                communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
            }
        }

        public List<IChannelViewModel> GetModuleChannels(IModule module)
        {
            // The view model is found by module reference; an unknown category or a missing view
            // model gives an empty list.
            var ioModule = Modules.FirstOrDefault(p => p.Module == module);
            var channels = new List<IChannelViewModel>();
            if (ioModule != null && ioModule.Category != IoCheckerModuleCategory.Unknown)
            {
                var moduleViewModel = ioModule.ResolveModuleViewModel();
                if (moduleViewModel != null)
                {
                    // Channels are collected from index 0 until the view model returns null; for
                    // example, a module with three channels stops at index 3.
                    var channelIndex = 0;
                    var channel = moduleViewModel.GetChannelDataRepresentation(channelIndex);
                    while (channel != null)
                    {
                        channels.Add(channel);
                        channelIndex++;
                        channel = moduleViewModel.GetChannelDataRepresentation(channelIndex);
                    }
                }
            }
            return channels;
        }

        #endregion diagnostics

        #endregion methods
         
        #endregion public
    }
}
