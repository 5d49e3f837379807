/*
 * Runs an IO check session for one device. InitializeIoCheck picks the device, cloning and padding
 * device ID 793 with extra modules, and fixes the controller address. LoadModules then requests
 * missing IM records and base unit records in parallel; InitializeModules builds the module view
 * models and calls the caller's success callback once every reply is in, or at once if nothing had
 * to be read. Starting runs InitIoCheck, then ReadDeviceModules (skipped for device ID 793),
 * ReadArState, ProcessArResponse and StartCommunication, which hands a built configuration to the
 * data processor; StopIoCheck undoes it. Communication replies come in on other threads and are
 * marshalled to the dispatcher captured at construction, and messages go to message boxes in UI
 * mode or to IoCheckEvent in API mode.
 */
using Prism.Ioc;
using ModulesInterop.CategoryViewModels.Domain;
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Builders;
using Dorroro.Domain.Gsdml;
using ModulesInterop;
using Dorroro.EventLogging;
using Prism.Events;
using Velteza.Common.Extensions;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.Common.ViewModels;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Scanner.Common;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Velteza.UI.Common.Services;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Dorroro.Utilities;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.Gui.Common.Events.Topology;


namespace Dorroro.IoCheckerApplication
{
    public class IoCheckIocManager : ViewModelBase, IIoCheckIocManager
    {
        private readonly ICommunicationManager communicationManager;
        private readonly IIoCheckerStateManager stateManager;
        private readonly IGsdmlManager gsdmlManager;
        private readonly IGsdmlValueItemRangeManager gsdmlValueItemRangeManager;
        private readonly ITopologyManager topologyManager;
        private readonly IIoCheckDataManager dataManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly IEventLogger eventLogger;
        private readonly IAlarmLogger alarmLogger;
        /// <summary>
        /// Created in the constructor rather than injected. It is given Device and Modules before
        /// Start, and Stop and Dispose end its work.
        /// </summary>
        private readonly IoCheckIocDataProcessor dataProcessor;
        private readonly IContainerProvider container;
        private readonly ILanguageManager languageManager;

        /// <summary>
        /// Captured from the thread that runs the constructor; every communication, timer-driven
        /// and scanner callback that touches state or the UI is run through Invoke on it.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// Backing field written directly inside LoadModules to gather the result without raising
        /// PropertyChanged; the property is then set once with the final value.
        /// </summary>
        private bool isCollectingData;
        private bool isStopEnabled;
        private bool isStartEnabled;
        private bool updateView;
        /// <summary>
        /// Keeps SubscribeEvents from attaching the device and module collection handlers twice.
        /// </summary>
        private bool deviceHandlerAdded;
        /// <summary>
        /// Set once a disconnection has been reported, so the message is not shown again for
        /// further RunState changes while the device stays missing.
        /// </summary>
        private bool isDeviceMissing;
        private IDevice device;
        /// <summary>
        /// Polls the device diagnostic buffer every five seconds while enabled;
        /// StartDiagBufferUpdate and StopDiagBufferUpdate switch it.
        /// </summary>
        private readonly Timer diagBufferUpdateTimer;
        /// <summary>
        /// Set by SetControllerSettings to the selected adapter's MAC as dash-separated byte pairs
        /// and passed to the processing data builder as the controller MAC.
        /// </summary>
        private string adapterMacAddress;
        private string controllerIpAddress;
        private string controllerMask;
        private string controllerNameOfStation;
        private ObservableCollection<IoCheckerModule> modules;
        private bool isApi;
        /// <summary>
        /// Set by Modules_CollectionChanged in UI mode and consumed by NetworkScannerStatusChanged
        /// when the scan becomes idle, so the user is asked at most once per scan.
        /// </summary>
        private bool modulesChanged;
        private readonly INetworkCoreManager networkCoreManager;
        private string oldAdapterMacAddress;
        /// <summary>
        /// Identifies the module record request sent by ReadDeviceModules; reply handlers compare
        /// against it so replies to other requests are ignored.
        /// </summary>
        private CommunicationTicket deviceModulesTicket;
        /// <summary>
        /// Identifies the current AR data request; ReadArState replaces it before each request.
        /// </summary>
        private CommunicationTicket arTicket;
        /// <summary>
        /// Pending IM record requests. Each collection carries one Ticket shared by all its
        /// requests, each reply removes its module, and InitializeModules runs when both
        /// collections are empty. LoadModules replaces both collections on every call.
        /// </summary>
        private ParalellCommunicationCollection<IModule> imModules = new ParalellCommunicationCollection<IModule>();
        private ParalellCommunicationCollection<IModule> buModules = new ParalellCommunicationCollection<IModule>();
        /// <summary>
        /// Lock object that serialises ProcessCommunicationresult, so removals from the pending
        /// collections and the final emptiness check are done together.
        /// </summary>
        private object handleCommunicationResults = new object();
        /// <summary>
        /// UI culture in use when parameters were last loaded. LoadParameters compares it with the
        /// current culture and rebuilds every module's records when the language differs.
        /// </summary>
        private CultureInfo currentLanguage;

        private INetworkScannerManager networkScanner;

        private IIoTestModuleSettings ioTestModuleSettings;

        private string waitingMessage;

        /// <summary>
        /// Stored by InitializeIoCheck and called at the end of InitializeModules, which may run
        /// much later on the dispatcher once asynchronous replies have arrived.
        /// </summary>
        private Action onInitSuccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoCheckIocManager"/> class.
        /// </summary>
        /// <param name="communicationManager">Device related functions, such as connect, write to device, etc.</param>
        /// <param name="stateManager">Class responsible for managing the statte of the IO Check application.</param>
        /// <param name="gsdmlManager">Provides access to gsdml data.</param>
        /// <param name="topologyManager">Manages Topology.</param>
        /// <param name="dataManager">IO Check related data.</param>
        public IoCheckIocManager(ICommunicationManager communicationManager, IIoCheckerStateManager stateManager, IGsdmlManager gsdmlManager, IGsdmlValueItemRangeManager gsdmlValueItemRangeManager, ITopologyManager topologyManager, IIoCheckDataManager dataManager, IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IEventLogger eventLogger, IAlarmLogger alarmLogger, IContainerProvider container, IIoTestModuleSettings ioTestModuleSettings, INetworkScannerManager networkScanner, INetworkCoreManager networkCoreManager, ILanguageManager languageManager)
        {
            // The instance must therefore be built on the UI thread for the later Invoke calls to
            // reach it.
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.communicationManager = communicationManager;
            this.stateManager = stateManager;
            this.gsdmlManager = gsdmlManager;
            this.gsdmlValueItemRangeManager = gsdmlValueItemRangeManager;
            this.topologyManager = topologyManager;
            this.dataManager = dataManager;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.eventLogger = eventLogger;
            this.alarmLogger = alarmLogger;
            this.container = container;
            this.languageManager = languageManager;

            // Both buttons stay disabled until InitializeModules has prepared the modules and
            // enables start.
            this.IsStartEnabled = false;
            this.IsStopEnabled = false;

            this.modulesChanged = false;
            this.networkCoreManager = networkCoreManager;

            // Created with a 5000 ms interval but not enabled here. Its Elapsed handler runs on a
            // thread pool thread, because no synchronizing object is set.
            this.diagBufferUpdateTimer = new Timer(5000);
            this.diagBufferUpdateTimer.Elapsed += DiagBufferUpdateTimer_Elapsed;
            this.currentLanguage = this.languageManager.CurrentUICulture;

            // The processor shares the same aggregator, communication, state, logging and settings
            // services as this manager.
            this.dataProcessor = new IoCheckIocDataProcessor(this.eventAggregator, this.communicationManager, this.stateManager, this.eventLogger, this.alarmLogger, ioTestModuleSettings, this.networkCoreManager, this.languageManager);

            this.ioTestModuleSettings = ioTestModuleSettings;
            this.networkScanner = networkScanner;
            // Scanner status changes decide when a pending modules-changed question is put to the
            // user.
            this.networkScanner.StatusChanged += NetworkScannerStatusChanged;


            // Messages published by other components through the aggregator go through
            // ShowIoCheckMessage, so they follow the current UI or API mode.
            this.eventAggregator.GetEvent<IoCheckMessageEvent>().Subscribe(ShowIoCheckMessage);
            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(UndoInitIoCheck);
            // A shutdown disposes the processor and module handlers through DisposeIoCheck.
            this.eventAggregator.GetEvent<ShutdownEvent>().Subscribe(p => ShutdownDorroro());

            // Weak subscription, so the state manager does not keep this instance alive. The
            // handler clears IsCollectingData whenever IsAREstablished changes.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)this.stateManager, "PropertyChanged", StateManager_PropertyChanged);
        }

        /// <summary>
        /// Raised only in API mode, by ShowIoCheckMessage, in place of a message box.
        /// </summary>
        public event EventHandler<IoCheckEventArgs> IoCheckEvent;

        /// <summary>
        /// Set through SetIoCheckMode. When true, messages go out as IoCheckEvent and the
        /// disconnection and modules-changed questions are suppressed.
        /// </summary>
        public bool IsApi
        {
            get { return this.isApi; }

            set
            {
                this.isApi = value;
                this.OnPropertyChanged(nameof(this.IsApi));
            }
        }

        /// <summary>
        /// True from StartCommunication until a stop, a blocked start or disposal.
        /// </summary>
        public bool UpdateView
        {
            get { return this.updateView; }

            set
            {
                this.updateView = value;
                this.OnPropertyChanged(nameof(this.UpdateView));
            }
        }

        /// <summary>
        /// Also opens the guard in StopIoCheck; StateManagerArEstablished_PropertyChanged sets it
        /// just before stopping.
        /// </summary>
        public bool IsStopEnabled
        {
            get
            {
                return this.isStopEnabled;
            }

            set
            {
                this.isStopEnabled = value;
                this.OnPropertyChanged(nameof(this.IsStopEnabled));
            }
        }

        /// <summary>
        /// Doubles as a gate. InitIoCheck starts only while it is true, and
        /// StateManagerArEstablished_PropertyChanged treats false as a check that is running.
        /// </summary>
        public bool IsStartEnabled
        {
            get
            {
                return this.isStartEnabled;
            }

            set
            {
                this.isStartEnabled = value;
                this.OnPropertyChanged(nameof(this.IsStartEnabled));
            }
        }

        /// <summary>
        /// True while records are being read before initialisation or before a start. It blocks
        /// periodic diagnostic buffer reads and allows ProcessCommunicationresult to finish
        /// initialisation.
        /// </summary>
        public bool IsCollectingData
        {
            get
            {
                return this.isCollectingData;
            }

            set
            {
                this.isCollectingData = value;
                this.OnPropertyChanged(nameof(this.IsCollectingData));
            }
        }

        public string WaitingMessage
        {
            get
            {
                return this.waitingMessage;
            }

            set
            {
                this.waitingMessage = value;
                this.OnPropertyChanged(nameof(this.WaitingMessage));
            }
        }

        /// <summary>
        /// May be replaced by the clone made for device ID 793, and is replaced again with the data
        /// manager's device in the parameterless LoadModules.
        /// </summary>
        public IDevice Device
        {
            get
            {
                return this.device;
            }

            set
            {
                this.device = value;
                this.OnPropertyChanged(nameof(this.Device));
            }
        }

        /// <summary>
        /// Holds the same collection instance as the data manager and the data processor once
        /// LoadModules has run.
        /// </summary>
        public ObservableCollection<IoCheckerModule> Modules
        {
            get
            {
                return this.modules;
            }

            set
            {
                this.modules = value;
                this.OnPropertyChanged(nameof(this.Modules));
            }
        }

        /// <summary>
        /// Sets IO Check related settings and initializes IO check on given device.
        /// </summary>
        /// <param name="device">Device on which IO check has to be performed.</param>
        public void InitializeIoCheck(IDevice device, Action onInitSuccess)
        {
            // Shown while records are read and modules are prepared.
            this.WaitingMessage = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PleaseWait;

            this.Device = device;

            // ET200 CFU-HART do not support diagnostic buffers, IOcheck, nor gsdml file
            // Because of this, deep clone of device object is made. This clone object is changed to have creating of modules
            // Due to this, same gsdml ID's are returned for all modules and proper IOCheck is made
            if (device.DeviceID == 793)
            {
                // The clone replaces Device, so the added modules never reach the device object
                // that was passed in.
                this.Device = this.CreateCfuHartDevice(device);
            }
            
            // Stored first, because LoadModules can finish initialisation either synchronously or
            // later from a communication callback.
            this.onInitSuccess = onInitSuccess;

            // Order matters: the network is prepared, controller settings are derived from the
            // device chosen above, and only then are modules loaded for that same device.
            this.dataProcessor.InitializeNetwork();
            this.SetControllerSettings();
            this.LoadModules(this.Device);
        }

        private IDevice CreateCfuHartDevice(IDevice device)
        {
            // The whole online topology is deep-cloned and the device is found again by chassis
            // ID, so the modules added below do not change the live topology.
            IDevice clone = this.topologyManager.OnlineTopology.DeepClone().GetDeviceByMac(device.ChassisId);


            // The usable modules come from the GSDML data for the head module in slot list
            // position 0, with the device ID mapped through ExtraTreatment.GetDeviceId.
            var useableModules = this.gsdmlManager.GetUseableModulesFromDap((ushort)clone.ManufacturerID, Velteza.Scanner.Domain.Utils.ExtraTreatment.GetDeviceId((ushort)clone.DeviceID), clone.Modules[0].ModuleIdentNumber.ConvertHexToUInt());
            if (useableModules.Any())
            {
                // The first usable module whose Id contains "DO" is used as the filler for every
                // free slot; without one, the clone is returned unchanged.
                var fm = useableModules.FirstOrDefault(p => p.Id.Contains("DO"));
                if (fm != null)
                {
                    // Slot indices 1 to 16 are checked. For example, a clone with modules at
                    // indices 0, 1 and 2 gets fillers at 3 through 16, which is fourteen added
                    // modules.
                    for(int i = 1; i <= 16; i++)
                    {
                        if(!clone.Modules.Any(p => p.ModuleIndex == i))
                        {
                            // The filler's ident number is written as an eight-digit hex string.
                            // Each of its submodules is copied with subslot 1.
                            Module module = new Module { ModuleIndex = i, ModuleIdentNumber = fm.ModuleIdentNumber.ConvertToHex8(true), UseableModules = useableModules, SelectedUseableModule = fm };
                            foreach(var submod in fm.Submodules)
                            {
                                Submodule sub = new Submodule()
                                {
                                    SubmoduleIdentNumber = (int)submod.SubmoduleIdentNumber,
                                    SubslotNumber = 1
                                };
                                module.Submodules.Add(sub);
                            }
                            // Each existing module, including fillers added on earlier passes,
                            // gets the first of its virtual submodule items selected, or null when
                            // it has none.
                            foreach (var item in clone.Modules)
                            {
                                item.SelectedVirtualSubmoduleItem = item.VirtualSubmoduleItems.FirstOrDefault();
                            }
                            clone.Modules.Add(module);
                        }
                    }

                    // The topology manager is asked to update the GSDML data of the padded clone
                    // before it is returned.
                    this.topologyManager.UpdateGsdmlOfDevice(clone);
                }
            }
            // Returned even when no usable modules were found, in which case it equals the cloned
            // device.
            return clone;

        }

        /// <summary>
        /// Only acts on device ID 793 with manufacturer ID 42, and only on modules outside slot 0.
        /// </summary>
        private static void SetUseableModules(IGsdmlManager gsdmlManager, IDevice device, IModule module)
        {
            if (device.DeviceID == 793 && device.ManufacturerID == 42)
            {
                if (module.SlotNumber != 0)
                {
                    // The usable module list from the head module's GSDML data drops every entry
                    // whose Id contains "HART", "COUNTER" or "CNT".
                    var availableModules = gsdmlManager.GetUseableModulesFromDap((ushort)device.ManufacturerID, Velteza.Scanner.Domain.Utils.ExtraTreatment.GetDeviceId((ushort)device.DeviceID), device.Modules[0].ModuleIdentNumber.ConvertHexToUInt()).Where(p => !p.Id.Contains("HART") && !p.Id.Contains("COUNTER") && !p.Id.Contains("CNT")).ToList();
                    if (availableModules.Any())
                    {
                        module.UseableModules = availableModules;
                        // The selection falls back step by step: first the current selection by
                        // Id, then a match on the module's ident number, then the first "DO"
                        // entry. It ends as null if none of these match.
                        module.SelectedUseableModule = availableModules.FirstOrDefault(p => p.Id == module.SelectedUseableModule?.Id) ?? availableModules.FirstOrDefault(p => p.ModuleIdentNumber == module.ModuleIdentNumber.ConvertHexToUInt())
                            ?? availableModules.FirstOrDefault(p => p.Id.Contains("DO"));

                    }

                }
            }
        }

        /// <summary>
        /// Disposes the IO Check.
        /// </summary>
        public void DisposeIoCheck()
        {
            // The processor is disposed before module handlers are removed, and the view is
            // switched off last.
            this.dataProcessor.Dispose();
            this.DisposeModules();

            this.UpdateView = false;
        }

        private void DisposeModules()
        {
            // A snapshot is taken with ToList, so removing handlers cannot disturb the
            // enumeration. A missing data manager or module collection gives an empty list.
            var modulesToDispose = this.dataManager?.Modules?.ToList() ?? new List<IoCheckerModule>();

            foreach (var module in modulesToDispose)
            {
                // Modules whose underlying module still belongs to the current device are kept,
                // unless they are terminators. Empty-slot placeholders and modules of a previous
                // device lose their handlers.
                if (this.Device?.Modules != null && this.Device.Modules.Contains(module?.Module) && module?.Category != IoCheckerModuleCategory.Terminator)
                {
                    continue;
                }

                module?.RemoveAllHandlers();
            }
        }

        /// <summary>
        /// Called as an async function on UI close event, for it to continue execution if UI is closed before disposing data collector.
        /// </summary>
        public void DisposeIoCheckAsync()
        {
            // Runs disposal on a background task and returns at once, without waiting for it.
            Task.Factory.StartNew(() => this.DisposeIoCheck());
        }

        /// <summary>
        /// Load the IO Check modules.
        /// </summary>
        /// <param name="device">Device we want to take IO Check modules from.</param>
        public void LoadModules(IDevice device)
        {
            // Controls stay disabled until InitializeModules enables them; an unavailable device
            // leaves them disabled.
            this.isDeviceMissing = false;
            this.stateManager.IsControlEnabled = false;

            // On failure a warning is shown and onInitSuccess is never called.
            if (this.CheckAvailability(device))
            {
                // A diagnostic buffer read is requested with its own fresh ticket, which matches
                // neither pending collection.
                this.communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), device);

                // Fresh collections for this load, so ProcessCommunicationresult compares reply
                // tickets with these collections' tickets rather than with those of an earlier
                // load.
                this.imModules = new ParalellCommunicationCollection<IModule>();
                this.buModules = new ParalellCommunicationCollection<IModule>();
                // Gathered in the field first and published once through the property after the
                // loop.
                this.isCollectingData = false;

                // The first module in the device's list is treated as the base unit and never gets
                // a base unit record request.
                var baseUnit = device.Modules.FirstOrDefault();

                foreach (var module in device.Modules)
                {
                    // Device ID 783 needs base unit records for modules above index 1, and device
                    // ID 787 for every module other than the base unit. For example, a 783 device
                    // with indices 0 to 3 queues modules 2 and 3.
                    var isSaveXm4 = device.DeviceID == 783 && module.ModuleIndex > 1;
                    var isSaveXm8 = device.DeviceID == 787;
                    // Collecting is needed as soon as any IM record or base unit record request
                    // will be sent.
                    if (((module.IMRecord == null) && module.IsImRecordSupported) || ((isSaveXm4 || isSaveXm8) && (baseUnit != module)))
                    {
                        this.isCollectingData = true;
                    }

                    // An IM record is requested only when the module supports one and none has
                    // been read yet.
                    if ((module.IMRecord == null) && module.IsImRecordSupported)
                    {
                        this.imModules.Add(module);
                    }

                    // If base unit diagnostic buffer is supported, then collect modules white base unit record
                    if ((isSaveXm4 || isSaveXm8) && (baseUnit != module))
                    {
                        this.buModules.Add(module);
                    }
                }

                // Publishes the gathered flag with a single notification.
                this.IsCollectingData = this.isCollectingData;

                // Handlers are removed before being added, so repeated loads never stack
                // duplicates. They are attached only when there are replies to wait for.
                if (this.imModules.Any() || this.buModules.Any())
                {
                    this.communicationManager.CommunicationFailure -= this.CommunicationManager_LoadModulesCommunicationFailure;
                    this.communicationManager.CommunicationFinished -= this.CommunicationManager_LoadModulesCommunicationFinished;
                    this.communicationManager.CommunicationFailure += this.CommunicationManager_LoadModulesCommunicationFailure;
                    this.communicationManager.CommunicationFinished += this.CommunicationManager_LoadModulesCommunicationFinished;
                }

                // One request is sent per module, all sharing the collection's ticket, so each
                // reply can be matched to its collection.
                foreach (var module in this.imModules)
                {
                    this.communicationManager.GetModuleImRecord(this.imModules.Ticket, device, module, false);
                }

                foreach (var module in this.buModules)
                {
                    this.communicationManager.GetModuleBaseUnitRecord(this.buModules.Ticket, device, module);
                }

                // Nothing was requested, so initialisation completes synchronously here.
                if (!this.isCollectingData)
                {
                    this.InitializeModules();
                }
            }
            else
            {
                // Device not ready for IO check: warning only, with the flags left as set above.
                string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotPossibleTitle;
                string msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotPossibleMsg;

                this.ShowIoCheckMessage(new IoCheckEventArgs(device, title, msg, EventSeverity.Warning, IoTestMessageType.IoTestNotReadyError, new ArInfo()));

            }
        }

        /// <summary>
        /// Successful replies are marshalled to the UI thread and processed synchronously before
        /// the communication thread continues.
        /// </summary>
        private void CommunicationManager_LoadModulesCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            this.dispatcher.Invoke(new Action(() => this.ProcessCommunicationresult(e.Ticket, e.Device, e.Module)));
        }

        /// <summary>
        /// Failures are handled exactly like successes: the module is still removed from its
        /// pending set, so one failed read cannot block initialisation.
        /// </summary>
        private void CommunicationManager_LoadModulesCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            this.dispatcher.Invoke(new Action(() => this.ProcessCommunicationresult(e.Ticket, e.Device, e.Module)));
        }

        /// <summary>
        /// Called once for each reply while a load is waiting.
        /// </summary>
        private void ProcessCommunicationresult(CommunicationTicket ticket, IPnInterfaceBase deviceBase, IModule module)
        {
            lock (this.handleCommunicationResults)
            {
                // Only replies carrying a pending collection's ticket and naming a module are
                // counted. Other replies fall through to the completion check.
                if ((ticket == this.imModules.Ticket) && (module != null))
                {
                    this.imModules.Remove(module);
                }

                if ((ticket == this.buModules.Ticket) && (module != null))
                {
                    this.buModules.Remove(module);
                }

                // Runs initialisation only while collecting. InitializeModules clears
                // IsCollectingData, so a stray reply arriving afterwards cannot run it a second
                // time. For example, three IM and two base unit requests finish after the fifth
                // matching reply.
                if (this.IsCollectingData && this.imModules != null && !this.imModules.Any() && this.buModules != null && !this.buModules.Any())
                {
                    // All results arrived, carry on
                    this.InitializeModules();
                }
            }
        }

        /// <summary>
        /// Checks availability of device to start ioCheck
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private bool CheckAvailability(IDevice device)
        {
            bool avaible = false;

            // Is ready for iocheck
            if (device != null && device.IsIOCheckAvailable && !device.RunState.HasFlag(DeviceTopologyState.Missing) && !string.IsNullOrEmpty(device.NameOfStation) && device.IPAddress != "0.0.0.0" && device.NetworkMask != "0.0.0.0" && device.Modules != null && device.Modules.Count > 0 && device.IsGSDMLAvailable)
            {
                avaible = true;
            }

            return avaible;
        }

        /// <summary>
        /// Starts the IO Check.
        /// </summary>
        public void StartIoCheck(object parameter)
        {
            // Command entry point; the parameter is not used.
            this.InitIoCheck();
        }

        /// <summary>
        /// Checks whether the IO Check may be started and, if so, begins reading the device state before starting it.
        /// </summary>
        public void InitIoCheck()
        {
            // Nothing happens unless the state manager confirms. Controls are disabled from this
            // point on.
            if (this.stateManager.RequestConfirmation())
            {
                this.stateManager.IsControlEnabled = false;

                // Checks the device held by the data manager, which InitializeModules set.
                if (this.dataManager.Device.RunState.HasFlag(DeviceTopologyState.Missing))
                {
                    this.ShowDisconnectedMessage();
                }
                else
                {
                    // Start is enabled only after InitializeModules and after a stop; otherwise
                    // the user gets a not-ready warning.
                    if (this.IsStartEnabled)
                    {
                        // We need to check device modules and fail safe base Unit state before starting io check.
                        // We do this in order to enable user to change this setting during communication.
                        this.IsStopEnabled = true;
                        this.IsStartEnabled = false;
                        this.IsCollectingData = true;

                        // Device ID 793 goes straight to the AR check without reading module
                        // records first.
                        if (this.Device.DeviceID == 793)
                        {
                            this.ReadArState();
                        }
                        else
                        {
                            this.ReadDeviceModules();
                        }
                    }
                    else
                    {
                        string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotReadyTitle;
                        string msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestNotReadyMsg;
                        this.ShowIoCheckMessage(new IoCheckEventArgs(this.dataManager.Device, title, msg, EventSeverity.Warning, IoTestMessageType.IoTestNotReadyError, new ArInfo()));
                    }
                }
            }
        }

        private void ReadDeviceModules()
        {
            //Tickets are created for communication, so that we can process returned data, in case second communication isn't completed
            this.deviceModulesTicket = new CommunicationTicket();
            // Handlers are attached for each read and removed again when the reply for this ticket
            // arrives.
            this.communicationManager.CommunicationFailure += this.CommunicationManager_CommunicationFailure;
            this.communicationManager.CommunicationFinished += this.CommunicationManager_CommunicationFinished;
            // The request is sent through the first module of the device.
            this.communicationManager.GetDeviceModulesRecord(this.deviceModulesTicket, this.Device, this.Device.Modules.First());
        }

        private void ArState_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            // Handlers receive all communication events, so both the ticket and the operation type
            // must match this AR read.
            if ((this.arTicket == e.Ticket) && (e.OperationType == Operation.GetArData))
            {
                // Get data back to main thread
                this.dispatcher.Invoke(new Action(() => this.ProcessArResponse()));
            }
        }

        /// <summary>
        /// A failed AR read also leads to ProcessArResponse, which then decides from whatever AR
        /// data the device holds.
        /// </summary>
        private void ArState_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            if ((this.arTicket == e.Ticket) && (e.OperationType == Operation.GetArData))
            {
                // Get data back to main thread
                this.dispatcher.Invoke(new Action(() => this.ProcessArResponse()));
            }
        }

        private void ProcessArResponse()
        {
            // Handlers are detached first, so later AR replies are ignored.
            this.communicationManager.CommunicationFailure -= this.ArState_CommunicationFailure;
            this.communicationManager.CommunicationFinished -= this.ArState_CommunicationFinished;

            // The check starts when the device lists no AR connections, or only connections with
            // this fixed UUID. Any other UUID means another AR is connected and the start is
            // refused.
            if (!this.Device.ArData.ArConnections.Any(p => p.Uuid != "ffddee11-b010-c020-e010-116655443322"))
            {
                this.StartCommunication();
            }
            else
            {
                // The message names the initiator station of the first listed connection.
                ArConnection arconn = this.Device.ArData.ArConnections.FirstOrDefault();
                string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ArConnectedTitle;
                string msg = string.Format(Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ArConnectedMsg, arconn.ReadableInitiatorStationName);
                this.ShowIoCheckMessage(new IoCheckEventArgs(this.Device, title, msg, EventSeverity.Warning, IoTestMessageType.ArConnectedToControllerError, new ArInfo()));
                this.IsCollectingData = false;
                this.UpdateView = false;
                this.stateManager.IsRunning = false;
                this.stateManager.IsAREstablished = false;
                // Set to false and then to true, so the property passes through a change even when
                // it was already true.
                this.stateManager.IsControlEnabled = false;
                this.stateManager.IsControlEnabled = true;

                this.IsStopEnabled = false;
                this.IsStartEnabled = true;
            }
        }

        private void CommunicationManager_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            // Only the module record reply for the current ticket continues the start sequence.
            if ((this.deviceModulesTicket == e.Ticket) && (e.OperationType == Operation.GetDeviceModuleRecords))
            {
                this.dispatcher.Invoke(new Action(() =>
                {
                    // Remove handlers when modules records are read
                    this.communicationManager.CommunicationFailure -= this.CommunicationManager_CommunicationFailure;
                    this.communicationManager.CommunicationFinished -= this.CommunicationManager_CommunicationFinished;
                    // After the module records have been read, the start goes on with the AR
                    // check.
                    this.ReadArState();
                }));
            }
        }

        private void ReadArState()
        {
            // Check for active AR connections
            this.arTicket = new CommunicationTicket();
            this.communicationManager.CommunicationFailure += this.ArState_CommunicationFailure;
            this.communicationManager.CommunicationFinished += this.ArState_CommunicationFinished;
            this.communicationManager.GetDeviceArDataRecord(this.arTicket, this.Device);

        }

        private void CommunicationManager_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // A failed module record read is treated as a lost connection.
            if ((this.deviceModulesTicket == e.Ticket) && (e.OperationType == Operation.GetDeviceModuleRecords))
            {
                this.dispatcher.Invoke(new Action(() =>
                {
                    this.communicationManager.CommunicationFailure -= this.CommunicationManager_CommunicationFailure;
                    this.communicationManager.CommunicationFinished -= this.CommunicationManager_CommunicationFinished;
                    this.IsCollectingData = false;
                    this.ShowDisconnectedMessage();
                }));
            }
        }

        private void ShowDisconnectedMessage()
        {
            // Buttons are reset so the user can retry, and the state manager's control flag passes
            // through false to true.
            this.IsStopEnabled = false;
            this.IsStartEnabled = true;
            this.stateManager.IsControlEnabled = false;
            this.stateManager.IsControlEnabled = true;
            // Stops Device_PropertyChanged from reporting the same disconnection again.
            this.isDeviceMissing = true;
            string dbStation = this.Device.ReadableNameOfStation;
            string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostTitle;
            string msg = string.Format(Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostMsg, dbStation, this.Device.ChassisId);
            this.ShowIoCheckMessage(new IoCheckEventArgs(this.Device, title, msg, EventSeverity.Error, IoTestMessageType.DeviceWasDisconnectedError, new ArInfo()));

            // StopIoCheck checks this state and then does not overwrite it with Idle.
            this.stateManager.State = IOCheckState.DeviceSelection;
        }

        /// <summary>
        /// Initial communication is done which checks, whether there are control connections that try to start
        /// Io Check, if successfull, then Iocheck is started.
        /// </summary>
        private void StartCommunication()
        {
            // PropertyChanged has a weak reference EventManager, 
            // so in order for us to acctually remove this even handler, we have to call 
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)this.stateManager, "PropertyChanged", this.StateManagerArEstablished_PropertyChanged);
            // Resolves value ranges and disables modules that may not be driven in this run,
            // before the processor starts.
            this.UpdateModuleState(true);
            // Each run starts with an empty event log.
            this.eventLogger.ClearEvents();

            this.stateManager.IsAREstablished = false;
            this.stateManager.IsControlEnabled = false;

            // The processor must have the device before Start is called.
            this.dataProcessor.Device = this.Device;

            this.oldAdapterMacAddress = this.adapterMacAddress;
            // Controller name, IP address, mask and MAC come from SetControllerSettings, and
            // fail-safe use from the state manager. The capture and configuration files are both
            // written under the logs folder.
            IoCheckerProcessingDataBuilder builder = new IoCheckerProcessingDataBuilder()
            {
                NameOfStation = this.controllerNameOfStation,
                IpAddress = this.controllerIpAddress,
                MacAddress = this.adapterMacAddress,
                Mask = this.controllerMask,
                UseFailSafe = this.stateManager.UseFailSafe,
                CapturePath = Path.Combine(DorroroPath.DorroroLogsPath, @"iotest.pcap"),
                ConfigurationPath = Path.Combine(DorroroPath.DorroroLogsPath, @"iotest.xml")
            };

            // The state is set to running and IOChecking before the processor starts.
            this.UpdateView = true;
            this.stateManager.IsRunning = true;
            this.stateManager.State = IOCheckState.IOChecking;
            // While running, IO check stays enabled in API mode only.
            this.stateManager.IsIOCheckEnabled = this.IsApi;
            this.dataProcessor.Start(builder.Build());
        }

        /// <summary>
        /// This method checks if stop command has been allowed and updates the IocState.
        /// If that is the case, it calls the stop IO Check, otherwise no action is performed.
        /// </summary>
        public void StopIoCheck(object parameter)
        {
            // Allowed while stop is enabled or an AR is established, so a run can be ended from
            // either side.
            if (this.IsStopEnabled || this.stateManager.IsAREstablished)
            {
                // All modules lose IsDisabled; ranges are not resolved on stop.
                this.UpdateModuleState(false);

                this.stateManager.IsControlEnabled = false;
                this.IsStartEnabled = false;

                // Full teardown happens only while running. Otherwise only module state, the
                // control flag and start change.
                if (this.stateManager.IsRunning)
                {
                    // Removed before the processor stops and before IsAREstablished is cleared, so
                    // this intentional stop does not trigger the lost-connection warning.
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)this.stateManager, "PropertyChanged", this.StateManagerArEstablished_PropertyChanged);
                    this.dataProcessor.Stop();

                    this.UpdateView = false;
                    this.stateManager.IsRunning = false;
                    this.stateManager.IsAREstablished = false;
                    this.stateManager.IsControlEnabled = true;
                    this.IsStopEnabled = false;
                    this.IsStartEnabled = true;

                    // Fail-safe use is reset on every stop, so the next run starts without it
                    // unless it is switched on again.
                    this.stateManager.UseFailSafe = false;
                    // Every module, placeholders included, is shown offline.
                    foreach (var item in this.Modules)
                    {
                        item.OperationState = ModuleState.Offline;
                    }
                    // A DeviceSelection state set by ShowDisconnectedMessage is kept.
                    if (this.stateManager.State != IOCheckState.DeviceSelection)
                    {
                        this.stateManager.State = IOCheckState.Idle;
                    }
                }
            }
        }

        public void UndoInitIoCheck(bool undoInit)
        {

        }

        public void ShutdownDorroro()
        {
            this.DisposeIoCheck();
        }

        private void StateManagerArEstablished_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsAREstablished matters. The reaction runs on the dispatcher, because the state
            // manager may raise the change on another thread.
            if (e.PropertyName == nameof(this.stateManager.IsAREstablished))
            {
                this.dispatcher.Invoke(new Action(() =>
                {
                    // A drop of the AR while start is disabled, meaning a run is active, is
                    // treated as the device going offline.
                    if (!this.stateManager.IsAREstablished && !this.IsStartEnabled)
                    {
                        // Stop is enabled so the guard in StopIoCheck passes; start is set here
                        // before StopIoCheck changes it again.
                        this.IsStopEnabled = true;
                        this.IsStartEnabled = true;

                        // We need to stop IO check until user clicks on start button again
                        this.StopIoCheck(null);
                        string dbStation = this.Device.ReadableNameOfStation;
                        string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ConnectionLostTitle;
                        string msg = string.Format(Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_DeviceIsOfflinetMsg, dbStation, this.Device.ChassisId);
                        this.ShowIoCheckMessage(new IoCheckEventArgs(this.Device, title, msg, EventSeverity.Warning, IoTestMessageType.DeviceIsOfflineError, new ArInfo()));
                    }
                }));
            }
        }

        /// <summary>
        /// Subscribes to or unsubscribes from the change events of the device and its modules.
        /// </summary>
        /// <param name="addHandler"></param>
        public void SubscribeEvents(bool addHandler)
        {
            // Does nothing without a device.
            if (this.Device != null)
            {
                if (addHandler)
                {
                    // The flag keeps repeated calls from adding the handlers twice.
                    if (!this.deviceHandlerAdded)
                    {
                        //while this is not added subscribe new one
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(this.Device, nameof(this.Device.PropertyChanged), this.Device_PropertyChanged);
                        WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.Device.Modules, nameof(this.Device.Modules.CollectionChanged), this.Modules_CollectionChanged);
                        this.deviceHandlerAdded = true;
                    }
                }
                else
                {
                    //while this is added remove old one
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(this.Device, nameof(this.Device.PropertyChanged), this.Device_PropertyChanged);
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.Device.Modules, nameof(this.Device.Modules.CollectionChanged), this.Modules_CollectionChanged);
                    // The flag is cleared on every removal, whether or not the handlers had been
                    // added.
                    this.deviceHandlerAdded = false;
                }
            }
        }

        #region EventTriggers
        private void NetworkScannerStatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // Scanner events can come from another thread, so the check runs on the dispatcher.
            this.dispatcher.Invoke(new Action(() =>
            {
                // A modules-changed question waits until the scanner is idle and is asked once;
                // the flag is cleared before asking.
                if ((e.State == DorroroState.Idle) && this.modulesChanged)
                {
                    this.modulesChanged = false;
                    string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedTitle;
                    string msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedMsg;

                    // Answering Yes publishes the device again through SendDeviceToIoCheckEvent.
                    if (this.messageBoxService.ShowWarningQuestion(title, msg, false).Result == MessageBoxResult.Yes)
                    {
                        this.eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(this.Device);
                    }
                }
            }));
        }

        /// <summary>
        /// Event is used for checking collection changed status while Io Check is performing.
        /// This state is only used for checking if user made changes to modules while being in Io Check, since program
        /// will not know what to do in that case, we simply notify user and wait for reaction.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Modules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only marks the change, and only in UI mode; the question itself waits for the next
            // idle scanner status.
            this.dispatcher.Invoke(new Action(
                () =>
                {
                    //only for first check
                    if (!this.IsApi)
                    {
                        this.modulesChanged = true;
                    }
                }
            ));
        }

        /// <summary>
        /// Reacts to the device going offline and to changes of its modules.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A RunState change with the Missing flag shows one disconnection message per outage,
            // in UI mode only.
            if (e.PropertyName == nameof(this.Device.RunState))
            {
                this.dispatcher.Invoke(new Action(() =>
                {
                    if (this.Device.RunState.HasFlag(DeviceTopologyState.Missing))
                    {
                        //only for first check
                        if (!this.IsApi && !this.isDeviceMissing)
                        {
                            this.isDeviceMissing = true;
                            this.ShowDisconnectedMessage();
                        }
                    }
                    else
                    {
                        // The device is back, so a later outage is reported again.
                        this.isDeviceMissing = false;
                    }
                }));
            }

            // Replacing the Modules property, unlike a change inside the collection, asks the user
            // at once in UI mode.
            if (e.PropertyName == nameof(this.Device.Modules))
            {
                this.dispatcher.Invoke(new Action(() =>
                {
                    if (!this.IsApi)
                    {
                        string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedTitle;
                        string msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ModulesChangedMsg;

                        if (this.messageBoxService.ShowWarningQuestion(title, msg, false).Result == MessageBoxResult.Yes)
                        {
                            this.eventAggregator.GetEvent<SendDeviceToIoCheckEvent>().Publish(this.Device);
                        }
                    }
                }));
            }


        }
        #endregion

        /// <summary>
        /// On start, ranges are resolved and modules that may not be driven are disabled. On stop,
        /// every module is enabled.
        /// </summary>
        private void UpdateModuleState(bool startIoTest)
        {
            foreach (var module in this.dataManager.Modules)
            {
                if (startIoTest)
                {
                    module.ResolveRanges();
                }

                // For example, a fail-safe module while fail-safe use is off is disabled on start,
                // as is any module marked forever disabled.
                module.IsDisabled = startIoTest
                    && (((module.Module.IsFailSafe) && !this.stateManager.UseFailSafe) || module.IsForeverDisabled);
            }
        }

        private void SetControllerSettings()
        {
            var currentDevice = this.Device;

            if (currentDevice != null)
            {
                // Picks an address that is free in the device's subnet, so the controller identity
                // does not clash with a node in the online topology.
                string address = this.topologyManager.OnlineTopology.FindUnusedIpAddress(currentDevice.IPAddress, currentDevice.NetworkMask);
                // Uses the MAC address of the packet device currently selected for network
                // communication.
                string controllerMac = this.networkCoreManager.NetworkCommunicationManager.Utilities.Settings.SelectedPacketDevice.MacAddress;
                // Splits the MAC into runs of two word characters and joins them with dashes; for
                // example "A1B2C3D4E5F6" becomes "A1-B2-C3-D4-E5-F6", and colon separators are
                // dropped because they do not match.
                string ipsendername = string.Join("-", Regex.Matches(controllerMac, @"\w{2}").Cast<Match>());
                this.adapterMacAddress = ipsendername;
                this.controllerIpAddress = address;
                this.controllerMask = currentDevice.NetworkMask;
                // An empty name is used when the topology or its PC entry is missing.
                this.controllerNameOfStation = this.topologyManager?.OnlineTopology?.DorroroPC?.NameOfStation ?? string.Empty;
            }
        }

        /// <summary>
        /// Called by InitializeModules only while the device's IO data is not yet loaded.
        /// </summary>
        private void LoadIOData(IDevice device)
        {
            ushort manufacturerId = (ushort)device.ManufacturerID;
            ushort deviceId = (ushort)device.DeviceID;

            foreach (var module in device.Modules)
            {
                if (module.IsGSDMLAvailable)
                {
                    foreach (var submodule in module.Submodules)
                    {
                        // An empty VirtualSubmoduleItems stands in when the module has no selected
                        // item.
                        var virtualSubmoduleItem = module.SelectedVirtualSubmoduleItem != null ? module.SelectedVirtualSubmoduleItem : new VirtualSubmoduleItems();
                        // IO data is looked up per submodule from manufacturer, device, module and
                        // submodule ident numbers, order number and subslot.
                        var d = this.gsdmlManager.GetModuleIOData(manufacturerId, deviceId, module.ModuleIdentNumber.ConvertHexToUInt(), (uint)submodule.SubmoduleIdentNumber, module.OrderNumber, submodule.SubslotNumber, virtualSubmoduleItem) as IoData;
                        // Results that are null or not IoData leave the submodule's existing IO
                        // data unchanged.
                        if (d != null)
                        {
                            submodule.IoDataInfo = d;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds each module's configuration records from GSDML, merging the records of its
        /// submodules into the module.
        /// </summary>
        private void LoadParameters(IDevice device)
        {
            ushort manufacturerId = (ushort)device.ManufacturerID;
            ushort deviceId = (ushort)device.DeviceID;

            bool languageChanged = false;
            CultureInfo currlanguage = this.languageManager.CurrentUICulture;

            // Only the two-letter language code is compared, so changing between regional variants
            // of the same language does not count as a change.
            if (!this.currentLanguage.TwoLetterISOLanguageName.Equals(currlanguage.TwoLetterISOLanguageName))
            {
                languageChanged = true;
                this.currentLanguage = currlanguage;
            }

            foreach (var module in device.Modules)
            {
                // A module is rebuilt when it has no records, when its records are empty, or when
                // the language changed; otherwise its existing records are kept.
                if (module.ConfigurationRecords == null || !module.ConfigurationRecords.Records.Any() || languageChanged)
                {
                    // Every rebuild clears the module-type selection and starts from empty records
                    // that carry the module's index, ident number and description.
                    module.IsModuleTypeSelected = false;
                    module.ConfigurationRecords = new ModuleConfigurationRecords();
                    module.ConfigurationRecords.ModuleIndex = module.ModuleIndex;
                    module.ConfigurationRecords.ModuleIdentNumber = module.ModuleIdentNumber;
                    module.ConfigurationRecords.ModuleDescription = module.ModuleDesc;

                    if (module.IsGSDMLAvailable && module.Submodules.Any())
                    {
                        // An empty VirtualSubmoduleItems stands in when no item is selected.
                        var vst = module.SelectedVirtualSubmoduleItem != null ? module.SelectedVirtualSubmoduleItem : new VirtualSubmoduleItems();

                        // There are cases when only for first submodule configuration record is available, its assigned to module.
                        // In other cases it is assigned for all submodules and we need to merge them in module records.
                        foreach (var submodule in module.Submodules)
                        {
                            // Parameters are fetched for each submodule in turn and merged into
                            // the module below.
                            var record = this.gsdmlManager.GetModuleParameters(manufacturerId, deviceId, module.ModuleIdentNumber.ConvertHexToUInt(), (uint)submodule.SubmoduleIdentNumber, module.OrderNumber, vst);

                            if (record != null)
                            {
                                var modRecord = record as ModuleConfigurationRecords;
                                if (modRecord != null)
                                {
                                    // Value ranges are assigned before the records are copied, so
                                    // the submodule and the module share the same record objects
                                    // with their ranges set.
                                    this.gsdmlValueItemRangeManager.AssignModuleParameterRanges(modRecord);
                                    submodule.ConfigurationRecords = new ModuleConfigurationRecords();
                                    foreach (var item in modRecord.Records)
                                    {
                                        // For PM-E DC24V, records with an index that is already present are skipped
                                        if (submodule.Name == null || !submodule.Name.Equals("PM-E DC24V") || !submodule.ConfigurationRecords.Records.Any(p => p.Index == item.Index))
                                        {
                                            // For the submodule name checked above, a record whose
                                            // index is already in this submodule's list is skipped
                                            // for both lists; every other record is added to both.
                                            submodule.ConfigurationRecords.Records.Add(item);
                                            module.ConfigurationRecords.Records.Add(item);
                                        }
                                    }

                                    // The fail-safe record is overwritten by each submodule that
                                    // returns one, so the module ends with the last one.
                                    submodule.ConfigurationRecords.FRecord = modRecord.FRecord;
                                    module.ConfigurationRecords.FRecord = modRecord.FRecord;
                                }
                            }

                            // Module index 0, and index 1 on device ID 786, use only their first
                            // submodule. For example, an index-0 module with three submodules is
                            // queried once.
                            if (module.ModuleIndex == 0)
                            {
                                break;
                            }

                            if ((module.ModuleIndex == 1) && (device.DeviceID == 786))
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void InitializeModules()
        {
            // The load handlers are no longer needed once every pending result has arrived or none
            // was needed.
            this.communicationManager.CommunicationFailure -= this.CommunicationManager_LoadModulesCommunicationFailure;
            this.communicationManager.CommunicationFinished -= this.CommunicationManager_LoadModulesCommunicationFinished;

            // Order matters: submodule actions, then IO data, then parameters and parameter
            // actions. Only after that does the data manager receive the device.
            this.InitializeSubmodules();

            if (!this.device.IODataLoaded)
            {
                this.LoadIOData(this.device);
            }

            this.LoadParameters(this.Device);
            this.InitializeParameters();
            this.dataManager.Device = this.Device;

            // Builds the view models from the data manager's device, which is why that device must
            // be set first.
            this.LoadModules();
            this.SetControllerSettings();
            // Enables start and control, and ends the collecting phase.
            this.IsStartEnabled = true;
            this.stateManager.IsAREstablished = false;
            this.stateManager.IsControlEnabled = true;
            this.IsCollectingData = false;

            // Called last, once the modules are ready.
            this.onInitSuccess();
        }

        private void InitializeSubmodules()
        {
            foreach (var module in this.Device.Modules)
            {
                // The configured submodule initialisation actions run for each module in device
                // order.
                this.ioTestModuleSettings.SubmoduleInitializationActions.PerformActions(this.Device, module);
            }
        }

        /// <summary>
        /// Initializes the parameters needed for parameter assignment
        /// </summary>
        private void InitializeParameters()
        {
            foreach (var module in this.Device.Modules)
            {
                // The configured parameter initialisation actions run for each module after its
                // parameters are loaded.
                this.ioTestModuleSettings.ParameterInitializationActions.PerformActions(this.Device, module);
            }
        }

        /// <summary>
        /// Loads modules from DataManager to IoCheckIocManager.
        /// </summary>
        private void LoadModules()
        {
            if (this.dataManager.Device != null)
            {
                // Handlers of the previous device are detached before Device is replaced.
                this.SubscribeEvents(false);

                // A reload during an established AR stops the running check first.
                if (this.stateManager.IsAREstablished)
                {
                    this.StopIoCheck(null);
                }

                this.stateManager.IsIOCheckEnabled = false;

                // From here on, this manager works with the data manager's device.
                this.Device = this.dataManager.Device;
                this.CreateModuleViewModels();

                // The processor, this view and the data manager share one collection instance.
                this.dataProcessor.Modules = this.dataManager.Modules;
                this.Modules = this.dataManager.Modules;
                this.dataManager.SelectedModule = this.dataManager.Modules.FirstOrDefault();

                this.SubscribeEvents(true);
                // Starts periodic diagnostic reads only when the device is online.
                this.StartDiagBufferUpdate();

                // The state manager is marked fail-safe when any module's underlying module is
                // fail-safe.
                this.stateManager.IsFailSafe = this.Modules.Any(p => p.Module.IsFailSafe);
            }
        }

        /// <summary>
        /// Runs on a thread pool thread every five seconds while the timer is enabled.
        /// </summary>
        private void DiagBufferUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.ReadDiagnosticBuffer();
        }

        public void SetDiagBufferState(bool start)
        {
            if (start)
            {
                this.StartDiagBufferUpdate();
            }
            else
            {
                this.StopDiagBufferUpdate();
            }
        }

        private void StartDiagBufferUpdate()
        {
            // An online device is read at once and then on every tick; otherwise the timer is
            // turned off.
            if (this.Device != null && this.Device.IsOnline)
            {
                this.diagBufferUpdateTimer.Enabled = true;
                this.ReadDiagnosticBuffer();
            }
            else
            {
                this.diagBufferUpdateTimer.Enabled = false;
            }
        }

        private void StopDiagBufferUpdate()
        {
            this.diagBufferUpdateTimer.Enabled = false;
        }

        /// <summary>
        /// Reads the diagnostic buffer.
        /// </summary>
        private void ReadDiagnosticBuffer()
        {
            // Skipped while records are being collected, so periodic reads do not interleave with
            // the initialisation reads.
            if (this.Device != null && !this.IsCollectingData)
            {
                this.communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), this.Device);
            }
        }

        private void CreateModuleViewModels()
        {
            // Handlers of the previous view models are removed before the collection is replaced.
            this.DisposeModules();
            this.dataManager.Modules = new ObservableCollection<IoCheckerModule>();

            if (this.Device.Modules.Count > 0)
            {
                // Modules are walked in index order. The lowest index is the first expected slot,
                // and each module advances the expectation past itself.
                var fr = this.Device.Modules.OrderBy(p => p.ModuleIndex);
                int firstIndex = fr.First().ModuleIndex;
                bool serverModulesEnded = false;
                bool baseUnitOptionFound = false;
                foreach (var module in fr)
                {
                    // Device ID 786 has its base unit at index 1. Other devices use index 0,
                    // except device IDs 4099 and 4098, which never get one.
                    var isCpc041Base = (this.Device.DeviceID == 786) && (module.ModuleIndex == 1);
                    var isBaseUnitModule = (this.Device.DeviceID != 786) && (module.ModuleIndex == 0);
                    var deviceWithBaseUnitConditions = this.Device.DeviceID != 4099 && this.Device.DeviceID != 4098;
                    var hasBaseUnit = isCpc041Base || (isBaseUnitModule && deviceWithBaseUnitConditions);

                    // Empty slots are filled for all devices except this one, which always adds its modules
                    if (this.Device.DeviceID != 788)
                    {
                        ////Don't let module index be smaller than 128 or empty slot can disapear
                        while ((firstIndex != module.ModuleIndex) && (firstIndex < 128 && !serverModulesEnded))
                        {
                            //// Empty slot ?
                            IModule moduleMock = new Module();
                            // Each pass of this loop adds an empty-slot placeholder for a missing
                            // index below 128, until the first terminator. For example, modules at
                            // 0, 1 and 4 give placeholders at 2 and 3; device ID 788 gets none.
                            moduleMock.Submodules.Add(new Submodule());
                            moduleMock.ModuleIndex = firstIndex;
                            moduleMock.ModuleName = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            moduleMock.ModuleDesc = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            // Placeholders use the shorter constructor and carry one empty
                            // submodule.
                            var ioCheckerModule = new IoCheckerModule(this.Device, moduleMock, this.stateManager, this.eventAggregator, this.container, this.ioTestModuleSettings, this.topologyManager);
                            this.dataManager.Modules.Add(ioCheckerModule);
                            firstIndex++;
                        }
                    }


                    // Each real module gets at most one view model.
                    if (!this.dataManager.Modules.Any(p => p.Module == module))
                    {
                        var ioCheckerModule = new IoCheckerModule(this.Device, module, hasBaseUnit, this.gsdmlValueItemRangeManager, this.stateManager, this.eventLogger, this.eventAggregator, this.container, this.gsdmlManager, this.ioTestModuleSettings, this.topologyManager);
                        this.dataManager.Modules.Add(ioCheckerModule);

                        if (!serverModulesEnded)
                        {
                            // The first terminator ends gap filling for all later modules.
                            if (ioCheckerModule.Category == IoCheckerModuleCategory.Terminator)
                            {
                                serverModulesEnded = true;
                            }
                        }

                        // A module with a white base unit closes the current fail-safe group. This
                        // check runs before the opening check, so a fail-safe module on a white
                        // base unit starts a new group.
                        if (baseUnitOptionFound && module.HasWhiteBaseUnit)
                        {
                            baseUnitOptionFound = false;
                        }

                        if ((ioCheckerModule.Category == IoCheckerModuleCategory.Failsafe) && module.IsFailSafe)
                        {
                            baseUnitOptionFound = true;
                        }

                        // For example, with A fail-safe, then B, then C on a white base unit, A
                        // and B are in the group and C is not. Terminators are always outside.
                        ioCheckerModule.IsInFailSafeGroup = baseUnitOptionFound && !ioCheckerModule.IsTerminator;
                    }

                    firstIndex++;
                }

                // The list is sorted again by index into a new collection instance.
                this.dataManager.Modules = new ObservableCollection<IoCheckerModule>(this.dataManager.Modules.OrderBy(p => p.Module.ModuleIndex));

                foreach (var module in this.dataManager.Modules)
                {
                    // Each module view model is resolved once the list is final.
                    module.ResolveModuleViewModel();
                }

                // Devices listed as having a terminator get a warning when none was found.
                if (ExtraTreatment.DevicesWithTerminator.Contains(this.Device.DeviceID))
                {
                    if (this.dataManager.Modules.FirstOrDefault(p => p.Category == IoCheckerModuleCategory.Terminator) == null)
                    {
                        string dbStation = this.Device.ReadableNameOfStation;

                        string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleTitle;
                        string msg = string.Format(Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleMsg, dbStation);
                        this.ShowIoCheckMessage(new IoCheckEventArgs(this.dataManager.Device, title, msg, EventSeverity.Warning, IoTestMessageType.MissingServerModuleError, new ArInfo()));
                    }
                }


                // Marked as loaded even when the warning above was shown; a device with no modules
                // never reaches this point.
                this.dataManager.AreModulesLoaded = true;
            }
        }

        /// <summary>
        /// Returns the channels for the specified module
        /// </summary>
        /// <param name="module">module we need the channels for</param>
        /// <returns>List of channels. If there are no channels for the module, an empty list is returned</returns>
        public IList<IChannelViewModel> GetModuleChannels(IModule module)
        {
            // The module is found by reference to its underlying module.
            var ioCheckModule = this.Modules.FirstOrDefault(p => p.Module == module);
            List<IChannelViewModel> list = new List<IChannelViewModel>();
            // Unknown modules and empty slots give an empty list.
            if (ioCheckModule != null && ioCheckModule.Category != IoCheckerModuleCategory.Empty)
            {
                var moduleViewModel = ioCheckModule.ResolveModuleViewModel();
                if (moduleViewModel != null)
                {
                    // Channel data is used when available; otherwise channel representations are
                    // probed by index.
                    var channels = moduleViewModel.GetChannelData();
                    if (channels.Any())
                    {
                        list.AddRange(channels);
                    }
                    else
                    {
                        // Indices 0, 1, 2 and so on are probed until one returns null; for
                        // example, three channels stop at index 3.
                        int index = 0;
                        var chan = moduleViewModel.GetChannelDataRepresentation(index);
                        while (chan != null)
                        {
                            list.Add(chan);
                            index++;
                            chan = moduleViewModel.GetChannelDataRepresentation(index);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sets the IO Check mode.
        /// </summary>
        /// <param name="isApi"><c>true</c> for api mode, <c>false</c> for UI mode.</param>
        public void SetIoCheckMode(bool isApi)
        {
            // The mode is stored both here and in the state manager, and IO check is enabled in
            // either mode.
            this.IsApi = isApi;
            this.stateManager.IsApi = isApi;
            this.stateManager.IsIOCheckEnabled = true;
        }

        /// <summary>
        /// Shows the message in the designated (UI or API) way.
        /// </summary>
        /// <param name="args">The message.</param>
        private void ShowIoCheckMessage(IoCheckEventArgs args)
        {
            // In UI mode a message box matching the severity is shown; any other severity shows
            // nothing.
            if (!this.IsApi)
            {
                switch (args.Severity)
                {
                    case EventSeverity.Information:
                        this.messageBoxService.ShowInformation(args.Title, args.Message);
                        break;
                    case EventSeverity.Warning:
                        this.messageBoxService.ShowWarning(args.Title, args.Message);
                        break;
                    case EventSeverity.Error:
                        this.messageBoxService.ShowError(args.Title, args.Message);
                        break;
                }

                return;
            }
            // In API mode the message goes to IoCheckEvent subscribers and is dropped when there
            // are none.
            EventHandler<IoCheckEventArgs> handler = this.IoCheckEvent;
            handler?.Invoke(this, args);
        }

        public void LoadParameters(string path)
        {
            // Needs a device and an existing file; otherwise a parametrization error is reported.
            if (this.Device != null && File.Exists(path))
            {
                // Modules read from the file are matched to the device's modules by both ident
                // number and index, and each match gets its parameters copied.
                var mods = this.Device.LoadModuleParameters(path);
                foreach (var module in mods)
                {
                    foreach (var m in this.Device.Modules)
                    {
                        if (m.ModuleIdentNumber == module.ModuleIdentNumber && module.ModuleIndex == m.ModuleIndex)
                        {
                            this.AssignParameters(m, module);
                        }
                    }
                }
            }
            else
            {
                string title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ParametrizationFailedTitle;
                string msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ParametrizationFailedMsg;
                var arg = new IoCheckEventArgs(this.dataManager.Device, title, msg, EventSeverity.Error, IoTestMessageType.ParametersLoadingFailedError, new ArInfo());
                this.ShowIoCheckMessage(arg);
            }
        }

        private void AssignParameters(IModule module, IModule parameterModule)
        {
            foreach (var record in parameterModule.ConfigurationRecords.Records)
            {
                // Single requires each loaded record index to occur exactly once in the target
                // module's records; a missing or repeated index throws InvalidOperationException.
                var configRecord = module.ConfigurationRecords.Records.Single(r => r.Index == record.Index);
                foreach (var parameter in record.Parameters)
                {
                    // Parameters are matched by TextId and only the value is copied; loaded
                    // parameters without a match are skipped.
                    var value = configRecord.Parameters.FirstOrDefault(p => p.TextId == parameter.TextId);
                    if (value != null)
                    {
                        value.Value = parameter.Value;
                    }
                }
            }
        }

        private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the AR flag ends the collecting phase, which also lets periodic
            // diagnostic reads resume.
            if (e.PropertyName == nameof(this.stateManager.IsAREstablished))
            {
                this.IsCollectingData = false;
            }
        }

        public Result CanInitializeIoCheck(IDevice device)
        {
            return Result.Ok();
        }
    }
}
