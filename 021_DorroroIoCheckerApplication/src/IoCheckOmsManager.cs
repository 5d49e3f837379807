/*
 * Runs an I/O test session against one device through an OmsSessionManager. InitializeIoCheck
 * connects on a background task, then on the dispatcher builds Module objects from the session's
 * device list, fills them from GSDML data and wraps them in IoCheckerModule view models that the
 * data manager holds. StartIoCheck sends a device configuration and starts the data processor, and
 * StopIoCheck stops it and returns the state manager to Idle. DisposeIoCheck starts a 10-second
 * exit window, and an initialization requested inside that window is stored and replayed when the
 * timer ticks. The flags exitPerformed, omsConfigured and memoryCardFailed gate these transitions,
 * and the data processor calls back into the two StopIoCheckWhen methods.
 */
using Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.EventLogging;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Common.Interfaces;
using Velteza.Common.Oms;
using Velteza.Common.ViewModels;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Network.Controller;
using Velteza.Oms.Domain;
using Velteza.Oms.Logging;
using Velteza.Oms.Managers;
using Velteza.Oms.OmsErrorDecoders.Domain;
using Velteza.Oms.OmsErrorDecoders.Factories;
using Velteza.Scanner.Common.Enums;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Velteza.Services.Options;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using ModulesInterop;
using ModulesInterop.ModuleParameterAssignment.Domain;
using Velteza.Oms;
using Timer = System.Timers.Timer;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// View model and controller for one I/O test session; it raises property change notifications
    /// for UI binding and, in API mode, reports messages through IoCheckEvent instead of message
    /// boxes.
    /// </summary>
    public class IoCheckOmsManager : ViewModelBase, IIoCheckOmsManager
    {
        /// <summary>
        /// Backing field of the busy flag, which is true while initialization or configuration is
        /// in progress.
        /// </summary>
        private bool isCollectingData;
        private readonly ITopologyManager topologyManager;
        private readonly IIoCheckerStateManager stateManager;
        private readonly IIoCheckDataManager dataManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IContainerProvider container;
        private readonly IEventLogger eventLogger;
        /// <summary>
        /// Built once in the constructor and used to turn failed session results into readable
        /// messages or error codes.
        /// </summary>
        private IErrorDecoder errorDecoder;
        private readonly IMessageBoxService messageBoxService;
        private readonly IIoTestModuleSettings ioTestModuleSettings;
        private readonly IGsdmlValueItemRangeManager gsdmlValueItemRangeManager;
        private readonly IGsdmlManager gsdmlManager;

        /// <summary>
        /// One session per manager instance, created here rather than injected, and shared with the
        /// data processor.
        /// </summary>
        private readonly OmsSessionManager omsManager;
        private readonly CultureInfo currentLanguage;
        /// <summary>
        /// Receives the two StopIoCheckWhen callbacks, so the processor can end a running test on
        /// its own.
        /// </summary>
        private IoCheckOmsDataProcessor omsDataProcessor;
        private IoCheckOmsSettings ioCheckOmsSettings;
        private readonly Dispatcher dispatcher;
        private readonly INetworkAdaptersManager networkAdapterManager;
        /// <summary>
        /// Defines the 10-second window after DisposeIoCheck during which new initialization
        /// requests are deferred.
        /// </summary>
        private readonly DispatcherTimer exitTimer;

        public IoCheckOmsManager(ITopologyManager topologyManager, IIoCheckerStateManager stateManager,
            IIoCheckDataManager dataManager, IIoTestModuleSettings ioTestModuleSettings,
            IGsdmlManager gsdmlManager, IGsdmlValueItemRangeManager gsdmlValueItemRangeManager,
            IEventAggregator eventAggregator, IContainerProvider container, IEventLogger eventLogger,
            IMessageBoxService messageBoxService, INetworkAdaptersManager networkAdapterManager,
            IAlarmLogger alarmLogger, ILanguageManager languageManager, IPgPcChecker<IIoTestPgPcUtilities> pgPcChecker)
        {
            this.topologyManager = topologyManager;
            this.stateManager = stateManager;
            this.dataManager = dataManager;
            this.eventAggregator = eventAggregator;
            this.container = container;
            this.eventLogger = eventLogger;
            this.messageBoxService = messageBoxService;
            this.ioTestModuleSettings = ioTestModuleSettings;
            this.gsdmlValueItemRangeManager = gsdmlValueItemRangeManager;
            this.gsdmlManager = gsdmlManager;

            // Must be created before the data processor below, which is handed this session in its
            // constructor.
            omsManager = new OmsSessionManager();
            currentLanguage = languageManager.CurrentUICulture;

            omsDataProcessor = new IoCheckOmsDataProcessor(omsManager, alarmLogger, ioTestModuleSettings, StopIoCheckWhenSwitchInStop, StopIoCheckWhenMemoryCardFails);
            ioCheckOmsSettings = new IoCheckOmsSettings();
            // Dispatcher.CurrentDispatcher belongs to the constructing thread, so later
            // dispatcher.Invoke calls run on that thread; the manager should therefore be built on
            // the UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.networkAdapterManager = networkAdapterManager;

            Modules = new ObservableCollection<IoCheckerModule>();

            // This DispatcherTimer overload starts the timer at once, so a first tick comes 10 s
            // after construction; with no flags set, ExitTimerElapsed then only stops it.
            exitTimer = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Normal, ExitTimerElapsed, dispatcher);
            errorDecoder = new ErrorParserFactory().Create();
            // Falls back to the built-in alias when the global properties hold no PGPCAlias value.
            PgPcAlias = GlobalPropertiesService.Instance.GetStringValueOrDefault("PGPCAlias", Utilities.DorroroPgPc.PGPCAlias);
            this.pgPcChecker = pgPcChecker;
        }

        private string pgPcAlias;
        private readonly IPgPcChecker<IIoTestPgPcUtilities> pgPcChecker;

        /// <summary>
        /// Read only when InitializeIoCheck builds the session configuration, so a new alias takes
        /// effect at the next initialization.
        /// </summary>
        public string PgPcAlias
        {
            get { return pgPcAlias; }
            set
            {
                pgPcAlias = value;
                OnPropertyChanged(nameof(PgPcAlias));
            }
        }

        private bool isApi;

        /// <summary>
        /// Decides in ShowIoCheckMessage whether messages go to message boxes (false) or to
        /// IoCheckEvent subscribers (true).
        /// </summary>
        public bool IsApi
        {
            get { return isApi; }
            set
            {
                isApi = value;
                OnPropertyChanged(nameof(IsApi));
            }
        }

        public bool IsCollectingData
        {
            get { return isCollectingData; }
            set
            {
                isCollectingData = value;
                OnPropertyChanged(nameof(IsCollectingData));
            }
        }

        private string waitingMessage;

        /// <summary>
        /// Set to the please-wait text at each initialization and replaced by ReportStatus while
        /// the memory card is being formatted.
        /// </summary>
        public string WaitingMessage
        {
            get { return waitingMessage; }
            set
            {
                waitingMessage = value;
                OnPropertyChanged(nameof(WaitingMessage));
            }
        }

        /// <summary>
        /// Assigned from the background task in InitializeIoCheck, so its change notification can
        /// come from a non-UI thread.
        /// </summary>
        private IDevice device;

        public IDevice Device
        {
            get { return device; }
            set
            {
                device = value;
                OnPropertyChanged(nameof(Device));
            }
        }

        private ObservableCollection<IoCheckerModule> modules;

        /// <summary>
        /// Replaced as a whole by LoadModules with the data manager's collection, not updated item
        /// by item.
        /// </summary>
        public ObservableCollection<IoCheckerModule> Modules
        {
            get { return modules; }
            set
            {
                modules = value;
                OnPropertyChanged(nameof(Modules));
            }
        }

        /// <summary>
        /// Raised only when IsApi is true; in UI mode the same messages go to the message box
        /// service.
        /// </summary>
        public event EventHandler<IoCheckEventArgs> IoCheckEvent;

        /// <summary>
        /// Returns at once when no device has been loaded. Otherwise it stops the test, detaches
        /// module handlers, stops processor timers, resets the session to factory settings if
        /// StartIoCheck configured it, and disposes the processor.
        /// </summary>
        public void DisposeIoCheck()
        {
            OmsLogger.Info("Dispose IO Test.");

            if (Device == null)
            {
                return;
            }

            // Clearing first means no view model's module is found in Device.Modules any more, so
            // DisposeModules removes handlers from every module view model.
            Device.Modules.Clear();

            // Opens the exit window; an InitializeIoCheck call before the timer ticks is stored
            // and replayed by ExitTimerElapsed.
            exitPerformed = true;
            exitTimer.Start();

            // StopIoCheck blocks on dispatcher.Invoke, so when this runs on a worker thread it
            // waits until the UI thread has reset the state.
            StopIoCheck(null);

            DisposeModules();
            omsDataProcessor.StopTimers();

            // The factory reset is only needed after StartIoCheck has set omsConfigured; the flag
            // is cleared first so a second dispose does not reset again.
            if (omsConfigured)
            {
                omsConfigured = false;
                omsManager.ResetToFactorySettingsWithoutInit();
            }

            omsDataProcessor.Dispose();
        }

        /// <summary>
        /// Removes handlers from view models whose module is no longer in Device.Modules, and from
        /// every Failsafe view model whether or not its module is still present. It iterates over a
        /// snapshot list, so the data manager's collection is not enumerated directly.
        /// </summary>
        private void DisposeModules()
        {
            foreach (var module in dataManager.Modules.ToList())
            {
                if (!Device.Modules.Contains(module.Module) || module.Category == IoCheckerModuleCategory.Failsafe)
                {
                    module.RemoveAllHandlers();
                }
            }
        }
        /// <summary>
        /// Runs the stop and the dispose on a thread-pool task; DisposeIoCheck calls StopIoCheck
        /// again itself, and both stops marshal their state updates to the dispatcher.
        /// </summary>
        public void DisposeIoCheckAsync()
        {
            OmsLogger.Info("Dispose IO Test async.");

            Task.Factory.StartNew(() =>
            {
                StopIoCheck(null);
                DisposeIoCheck();
            });
        }

        /// <summary>
        /// Returns a new empty list on every call, whatever module is passed.
        /// </summary>
        public IList<IChannelViewModel> GetModuleChannels(IModule module)
        {
            return new List<IChannelViewModel>();
        }

        /// <summary>
        /// True from DisposeIoCheck until the exit timer ticks; while set, InitializeIoCheck only
        /// records its request.
        /// </summary>
        private bool exitPerformed;
        /// <summary>
        /// startDevice, onInitSuccess and initializeAfterExit hold the one deferred request; a
        /// second request inside the window overwrites the first.
        /// </summary>
        private IDevice startDevice;
        private Action onInitSuccess;
        private bool initializeAfterExit;

        /// <summary>
        /// Inside the exit window it stores the request and shows the busy state without
        /// connecting. Otherwise it connects on a background task and marshals every model and UI
        /// update back to the dispatcher, calling onInitSuccess only after modules are built and
        /// the CPU check has started.
        /// </summary>
        public void InitializeIoCheck(IDevice device, Action onInitSuccess)
        {
            OmsLogger.Info("Initialize IO Test.");

            WaitingMessage = Resources.Msg_IoCheckerApplication_IoCheckManager_PleaseWait;
            if (exitPerformed)
            {
                startDevice = device;
                this.onInitSuccess = onInitSuccess;
                initializeAfterExit = true;
                IsCollectingData = true;
                return;
            }
            // Cleared before connecting, so a later dispose resets the session only if
            // StartIoCheck configures it again.
            omsConfigured = false;
            Task.Factory.StartNew(() =>
            {

                Device = device;
                dispatcher.Invoke(() => IsCollectingData = true);

                // Prefers the first interface marked local; with none, the device's own address is
                // used.
                var ipAddress = Device.Interfaces.FirstOrDefault(p => p.IsLocal)?.IpAddress ?? Device.IpAddress;

                // Depends on networkAdapterManager.SelectedAdapter being set, because its
                // DeviceDescription is read unconditionally.
                var config = new OmsConfiguration(networkAdapterManager.SelectedAdapter.DeviceDescription, ipAddress, PgPcAlias, false)
                {
                    StatusAction = ReportStatus,
                    LegitimateAction = LegitimateAction
                };
                var result = omsManager.InitializeWithFormat(config, errorDecoder);

                if (result.IsSuccess)
                {
                    // Order matters: CreateModules fills Device.Modules from the session,
                    // LoadModules enriches them and builds the view models, and only then does the
                    // CPU check receive the finished Modules collection.
                    dispatcher.Invoke(() =>
                    {
                        CreateModules();
                        LoadModules(device);
                        omsDataProcessor.StartCpuCheck(Device, Modules);
                        onInitSuccess.Invoke();
                        IsCollectingData = false;
                    });
                }
                else
                {
                    dispatcher.Invoke(() =>
                    {
                        var errorResult = errorDecoder.GetErrorResult(result);
                        // A missing-license error gets one automatic remedy: if installing the
                        // registry key succeeds, initialization is run again from the start on a
                        // new task; if not, the processor is disposed and the state returns to
                        // Idle without a message box.
                        if (errorResult.IsSuccess && errorResult.Value.Equals("enError_PGPCMissingLicense"))
                        {
                            OmsLogger.Debug("Initialize IO Test - PGPCLicenseError.");
                            if (pgPcChecker.InstallPGPCRegKey("").IsSuccess)
                            {
                                InitializeIoCheck(Device, onInitSuccess);
                            }
                            else
                            {
                                OmsLogger.Debug("Initialize IO Test - PGPCLicenseError Dispose.");
                                omsDataProcessor.Dispose();
                                stateManager.State = IOCheckState.Idle;
                                IsCollectingData = false;
                            }
                        }
                        else
                        {
                            OmsLogger.Debug("Initialize IO Test - Dispose.");
                            // Uses the decoded error text when decoding succeeded, otherwise the
                            // decoder's own failure message.
                            var message = errorResult.IsSuccess ? errorResult.Value : errorResult.ErrorMessage;
                            messageBoxService.ShowError(Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestProblemTitle, message);

                            omsDataProcessor.Dispose();
                            stateManager.State = IOCheckState.Idle;
                            IsCollectingData = false;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Passed to the session as StatusAction; only the FormattingMemoryCard phase changes the
        /// visible text, and other phases are just logged.
        /// </summary>
        private void ReportStatus(OmsPhaseStatusArgs args)
        {
            OmsLogger.Info("Report IO Test status.");
            if (args.Status == OmsPhaseStatus.FormattingMemoryCard)
            {
                WaitingMessage = Resources.Msg_IoCheckerApplication_IoCheckManager_FormattingMemoryCard;
            }
        }

        /// <summary>
        /// Passed to the session as LegitimateAction; every request is answered with a result built
        /// from string.Empty.
        /// </summary>
        private OmsLegitimateActionResult LegitimateAction()
        {
            OmsLogger.Info("Legitimation password action.");
            var result = new OmsLegitimateActionResult(string.Empty);
            return result;
        }

        /// <summary>
        /// Acts as a one-shot: it stops the timer and clears exitPerformed before replaying, so the
        /// replayed InitializeIoCheck runs at once instead of being deferred again.
        /// </summary>
        private void ExitTimerElapsed(object sender, EventArgs e)
        {
            exitTimer.Stop();
            exitPerformed = false;
            if (initializeAfterExit)
            {
                initializeAfterExit = false;

                InitializeIoCheck(startDevice, onInitSuccess);
            }
        }

        /// <summary>
        /// True once StartIoCheck has sent a configuration (even one that then failed);
        /// DisposeIoCheck uses it to decide on the factory reset.
        /// </summary>
        private bool omsConfigured;

        /// <summary>
        /// Rebuilds Device.Modules from every session device whose station name matches
        /// Device.NameOfStation, ignoring case. A slot gets a module only if none exists there yet
        /// and it is slot 1, has no submodules, or its first submodule carries an I&amp;M order
        /// number. Example: slot 3 whose first submodule has no ImData is skipped.
        /// </summary>
        private void CreateModules()
        {
            OmsLogger.Info("Create IO Test modules.");

            foreach (var omsDevice in omsManager.Devices)
            {
                if (omsDevice.NetworkParameters.Any(p =>
                    p.NameOfStation.Equals(Device.NameOfStation, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Runs for each matching session device, so if two devices match, the second
                    // one's modules replace the first's.
                    Device.Modules.Clear();

                    foreach (var omsModule in omsDevice.Modules)
                    {
                        // Looks up by slot number, so a second session module with the same slot
                        // finds the first and is not added again.
                        var module = Device.Modules.FirstOrDefault(p => p.ModuleIndex == (int)omsModule.SlotNumber);
                        if (module == null && (omsModule.SlotNumber == 1 || !omsModule.Submodules.Any() ||
                                               !string.IsNullOrEmpty(omsModule.Submodules.FirstOrDefault()?.ImData?.OrderNumber)))
                        {
                            module = new Module
                            {
                                ModuleName = omsModule.Name,
                                ModuleIndex = (int)omsModule.SlotNumber,
                                HasWhiteBaseUnit = omsModule.HasWhiteBaseUnit,
                                Category = omsModule.Name.Equals("CPU") ? ModuleCategory.CPU : ModuleCategory.Unknown,
                                ConfigurationRecords = new ModuleConfigurationRecords()
                            };
                            Device.Modules.Add(module);

                            foreach (var omsSubmodule in omsModule.Submodules)
                            {
                                var submodule = new Submodule
                                {
                                    Name = omsSubmodule.Name,
                                    SubslotNumber = (int)omsSubmodule.SubslotNumber,
                                    ConfigurationRecords = new ModuleConfigurationRecords()
                                };
                                module.Submodules.Add(submodule);

                                // Each submodule with I&M data overwrites the module's order
                                // number, serial number and IMRecord, so the last such submodule
                                // wins.
                                if (omsSubmodule.ImData != null)
                                {
                                    module.OrderNumber = omsSubmodule.ImData.OrderNumber;
                                    module.SerialNumber = omsSubmodule.ImData.SerialNumber;

                                    // ManufacturerID is "0x" plus four uppercase hex digits, e.g.
                                    // VendorId 42 gives "0x002A".
                                    module.IMRecord = new IMData
                                    {
                                        HardwareRevision = omsSubmodule.ImData.HardwareRevision,
                                        IMSupported = omsSubmodule.ImData.ImSupported,
                                        IMVersion = omsSubmodule.ImData.ImVersion,
                                        OrderID = omsSubmodule.ImData.OrderNumber,
                                        ProfileID = omsSubmodule.ImData.ProfileId.ToString(),
                                        ProfileDetails = omsSubmodule.ImData.ProfileSpecificType.ToString(),
                                        RevisionCounter = omsSubmodule.ImData.RevisionCounter.ToString(),
                                        SerialNumber = omsSubmodule.ImData.SerialNumber,
                                        SoftwareRevision = omsSubmodule.ImData.SoftwareRevision,
                                        ManufacturerID = "0x" + omsSubmodule.ImData.VendorId.ToString("X4")
                                    };
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cleared on every module load and set by StopIoCheckWhenMemoryCardFails; while set,
        /// StartIoCheck refuses to start.
        /// </summary>
        private bool memoryCardFailed;

        /// <summary>
        /// Keeps controls disabled while modules load. GSDML data must be in place before the
        /// submodule actions and parameter assignment, and dataManager.Device must be set before
        /// the parameterless LoadModules, which does nothing when it is null.
        /// </summary>
        private void LoadModules(IDevice device)
        {
            OmsLogger.Info("Load IO Test modules.");

            stateManager.IsControlEnabled = false;
            memoryCardFailed = false;
            LoadModulesFromGsdml();
            InitializeSubmodules();
            InitializeParameters();
            dataManager.Device = Device;
            LoadModules();

            stateManager.IsAREstablished = false;
            stateManager.IsControlEnabled = true;
        }

        /// <summary>
        /// Skips modules without an order number, without a GSDML device, or without a matching
        /// GSDML module. &amp;&amp; binds tighter than ||, so the chosen entry is the first whose
        /// name lacks "IO-Link" or contains both "IO-Link" and "32". Example: ["IO-Link 8",
        /// "IO-Link 32"] picks "IO-Link 32".
        /// </summary>
        private void LoadModulesFromGsdml()
        {
            OmsLogger.Info("Load IO Test modules from GSDML.");

            foreach (var module in Device.Modules)
            {
                OmsLogger.Info($"Module {module.SlotNumber}");
                if (string.IsNullOrEmpty(module.OrderNumber))
                {
                    continue;
                }
                var modules = gsdmlManager.GetAllModules(module.OrderNumber);
                var gsdmlDevice = gsdmlManager.GetGsdmlDevice(module.OrderNumber);

                if (gsdmlDevice == null) continue;

                var vendorId = gsdmlDevice.VendorId;
                var deviceId = gsdmlDevice.DeviceId;
                var gsdmlModule = modules.FirstOrDefault(p =>
                    p.Name.Contains("IO-Link") && p.Name.Contains("32") ||
                    !p.Name.Contains("IO-Link"));

                if (gsdmlModule is null)
                    continue;

                module.ModuleName = gsdmlModule.Name;
                module.ModuleIdentNumber = gsdmlModule.ModuleIdentNumber.ConvertToHex8(true);
                module.ModuleDesc = gsdmlModule.InfoText;
                module.ModuleImage = gsdmlModule.ModuleImage;
                module.IsFailSafe = gsdmlModule.IsFailSafe;

                // Module records are cleared once here and then rebuilt from all submodules below.
                module.ConfigurationRecords.Records.Clear();

                OmsLogger.Info($"Module {module.SlotNumber} SetModuleCategoryModule Name: {module.ModuleName}");
                topologyManager.SetModuleCategory(module, gsdmlModule.CategoryId, gsdmlModule.SubCategoryId, gsdmlModule.NameId);

                if (module.Submodules.Any())
                {
                    foreach (var submodule in module.Submodules)
                    {
                        OmsLogger.Info($"Module {module.SlotNumber} Submodule {submodule.SubslotNumber}");
                        // Every submodule of the module is matched to the first GSDML submodule;
                        // its subslot is the first allowed subslot, or 0 when the list is empty.
                        var gsdmlSubmodule = gsdmlModule.Submodules.FirstOrDefault();
                        var gsdmlSubmoduleSubslot = gsdmlSubmodule.AllowedInSubSlots.Any()
                            ? gsdmlSubmodule.AllowedInSubSlots.FirstOrDefault()
                            : 0;

                        var configurationRecords = gsdmlManager.GetModuleParameters(vendorId,
                            deviceId,
                            gsdmlModule.ModuleIdentNumber, gsdmlSubmodule.SubmoduleIdentNumber,
                            gsdmlModule.OrderNumber,
                            gsdmlModule.VirtualSubmoduleItems.FirstOrDefault());

                        var ioData = gsdmlManager.GetModuleIOData(vendorId, deviceId,
                            gsdmlModule.ModuleIdentNumber,
                            gsdmlSubmodule.SubmoduleIdentNumber,
                            gsdmlModule.OrderNumber,
                            gsdmlSubmoduleSubslot,
                            gsdmlModule.VirtualSubmoduleItems.FirstOrDefault());

                        submodule.Name = submodule.Name;

                        if (ioData is IoData gsdmlData)
                        {
                            submodule.IoDataInfo = gsdmlData;
                        }

                        submodule.ConfigurationRecords.Records.Clear();

                        // When the parameters are not ModuleConfigurationRecords, the submodule
                        // keeps its just-cleared empty record list and its SubmoduleIdentNumber is
                        // left unchanged.
                        if (configurationRecords is not ModuleConfigurationRecords moduleConfigurationRecords) continue;
                        gsdmlValueItemRangeManager.AssignModuleParameterRanges(moduleConfigurationRecords);
                        foreach (var record in moduleConfigurationRecords.Records)
                        {
                            OmsLogger.Info($"Module {module.SlotNumber} Submodule {submodule.SubslotNumber} Record: {record.Index}");
                            // For record 0xF3 on a module with a white base unit, the record's
                            // first parameter is forced to 1.
                            if (record.Index == 0xF3 && module.HasWhiteBaseUnit)
                            {
                                record.Parameters.FirstOrDefault().Value = 1;
                            }

                            // The same record object is put in both lists, so the module gathers
                            // records from all its submodules while each submodule keeps only its
                            // own.
                            module.ConfigurationRecords.Records.Add(record);
                            submodule.ConfigurationRecords.Records.Add(record);
                        }

                        // Overwritten per submodule, so the module keeps the FRecord of the last
                        // submodule processed.
                        module.ConfigurationRecords.FRecord = moduleConfigurationRecords.FRecord;
                        submodule.ConfigurationRecords.FRecord = moduleConfigurationRecords.FRecord;

                        submodule.SubmoduleIdentNumber = (int)gsdmlSubmodule.SubmoduleIdentNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the module settings' action set once for each module, after the GSDML data
        /// has been applied.
        /// </summary>
        private void InitializeSubmodules()
        {
            OmsLogger.Info("Initialize IO Test submodules.");

            foreach (var module in Device.Modules)
            {
                ioTestModuleSettings.SubmoduleInitializationActions.PerformActions(Device, module);
            }
        }

        /// <summary>
        /// Assigns parameters module by module from the settings, using the device and module as
        /// common data.
        /// </summary>
        private void InitializeParameters()
        {
            OmsLogger.Info("Initialize IO Test parameters.");

            foreach (var module in Device.Modules)
            {
                ioTestModuleSettings.ParameterInitialization.AssignParameters(new ParameterCommonData(Device, module));
            }
        }

        /// <summary>
        /// Does nothing when the data manager has no device. Otherwise it stops a test that is
        /// still running, disables IO checking, rebuilds the view models and selects the first
        /// module, or null when there are none.
        /// </summary>
        private void LoadModules()
        {
            OmsLogger.Info("Load IO Test modules.");

            if (dataManager.Device != null)
            {
                // SubscribeEvents has an empty body, so this call and the one after the rebuild
                // change nothing.
                SubscribeEvents(false);

                if (stateManager.IsAREstablished)
                {
                    StopIoCheck(null);
                }
                stateManager.IsIOCheckEnabled = false;
                Device = dataManager.Device;

                CreateModuleViewModels();

                Modules = dataManager.Modules;

                dataManager.SelectedModule = dataManager.Modules.FirstOrDefault();

                SubscribeEvents(true);
                stateManager.IsFailSafe = false;
            }
        }

        /// <summary>
        /// Builds one view model per module in slot order and inserts empty-slot placeholders for
        /// gaps. With slots 0, 1 and 4, placeholders are made for 2 and 3. Gap filling is skipped
        /// for DeviceType.Et200AL, capped below index 128, and ends once a Terminator view model
        /// has been added.
        /// </summary>
        private void CreateModuleViewModels()
        {
            OmsLogger.Info("Create IO Test module view models.");

            DisposeModules();
            dataManager.Modules = new ObservableCollection<IoCheckerModule>();
            if (Device.Modules.Count > 0)
            {
                var orderedModules = Device.Modules.OrderBy(p => p.ModuleIndex);

                var startIndex = orderedModules.First().ModuleIndex;
                bool hasFirstFsModule = false;
                bool hasFirstFsGroup = false;
                foreach (var module in orderedModules)
                {
                    // A module counts as supported if it is a CPU, if the device ID is 0x312 and
                    // the module sits at index 1, or if another device has it at index 0 when the
                    // device is neither of the two PNIO types and the module is not an interface
                    // module.
                    var isCpu1516 = Device.DeviceID == 0x312 && module.ModuleIndex == 1;
                    var isCpu1214 = Device.DeviceID != 0x312 && module.ModuleIndex == 0;
                    var isNotPNIODevice = Device.DeviceID != (int) DeviceType.Et200SpPNIO &&
                                          Device.DeviceID != (int) DeviceType.Et200MpPNIO;

                    var isSupportedModule = module.Category == ModuleCategory.CPU || isCpu1516 ||
                                            (isCpu1214 && isNotPNIODevice && module.Category != ModuleCategory.InterfaceModule);

                    if (Device.DeviceID != (int)DeviceType.Et200AL)
                    {
                        for (; startIndex != module.ModuleIndex && startIndex < 128 && !hasFirstFsModule; startIndex++)
                        {
                            IModule newModule = new Module();
                            newModule.Submodules.Add(new Submodule());
                            newModule.ModuleIndex = startIndex;
                            newModule.ModuleName = Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            newModule.ModuleDesc = Resources.Msg_IoCheckerApplication_IoCheckManager_EmptySlot;
                            var ioModule = new IoCheckerModule(Device, newModule, stateManager, eventAggregator, container, ioTestModuleSettings, topologyManager);
                            dataManager.Modules.Add(ioModule);
                        }
                    }

                    // Guards against adding a view model twice for the same module object.
                    if (dataManager.Modules.All(p => p.Module != module))
                    {
                        var ioModule = new IoCheckerModule(Device, module, isSupportedModule, gsdmlValueItemRangeManager, stateManager, eventLogger, eventAggregator, container, gsdmlManager, ioTestModuleSettings, topologyManager);
                        dataManager.Modules.Add(ioModule);

                        // The first Terminator sets hasFirstFsModule, which stops all later gap
                        // filling.
                        if (!hasFirstFsModule && ioModule.Category == IoCheckerModuleCategory.Terminator)
                        {
                            hasFirstFsModule = true;
                        }
                        // A white base unit closes an open group before the power check below, so
                        // a fail-safe Power module on a white base unit closes the previous group
                        // and opens a new one.
                        if (hasFirstFsGroup && module.HasWhiteBaseUnit)
                        {
                            hasFirstFsGroup = false;
                        }
                        if (ioModule.Category == IoCheckerModuleCategory.Power && module.IsFailSafe)
                        {
                            hasFirstFsGroup = true;
                        }
                        // Modules inside an open group are marked, except terminators.
                        ioModule.IsInFailSafeGroup = hasFirstFsGroup && !ioModule.IsTerminator;
                    }
                    startIndex++;
                }

                // Re-sorts the merged placeholder and real view models by slot; OrderBy is stable,
                // so equal indices keep their insertion order.
                dataManager.Modules = new ObservableCollection<IoCheckerModule>(dataManager.Modules.OrderBy(p => p.Module.ModuleIndex));

                // Warns when the device ID is in DevicesWithTerminator but no Terminator view
                // model exists.
                if (ExtraTreatment.DevicesWithTerminator.Contains(Device.DeviceID) &&
                    dataManager.Modules.FirstOrDefault(p => p.Category == IoCheckerModuleCategory.Terminator) == null)
                {
                    string station = Device.ReadableNameOfStation,
                           title = Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleTitle,
                           message = string.Format(
                               Resources.Msg_IoCheckerApplication_IoCheckManager_MissingServerModuleMsg,
                               station);
                    ShowIoCheckMessage(new IoCheckEventArgs(dataManager.Device, title, message, EventSeverity.Warning, IoTestMessageType.MissingServerModuleError));
                }
                // Set only when the device had at least one module; an empty device leaves the
                // flag unchanged.
                dataManager.AreModulesLoaded = true;
            }
        }

        /// <summary>
        /// Severity values other than Information, Warning and Error show nothing, and an
        /// ArgumentException from the display or from subscribers is swallowed.
        /// </summary>
        private void ShowIoCheckMessage(IoCheckEventArgs args)
        {
            try
            {
                OmsLogger.Info("IO Check message: " + args.Message);
                if (!IsApi)
                {
                    switch (args.Severity)
                    {
                        case EventSeverity.Information:
                            messageBoxService.ShowInformation(args.Title, args.Message);
                            break;
                        case EventSeverity.Warning:
                            messageBoxService.ShowWarning(args.Title, args.Message);
                            break;
                        case EventSeverity.Error:
                            messageBoxService.ShowError(args.Title, args.Message);
                            break;
                    }
                }
                else
                {
                    IoCheckEvent?.Invoke(this, args);
                }
            }
            catch (ArgumentException)
            {
            }
        }

        public void LoadParameters(string path)
        {
        }

        public void SetDiagBufferState(bool start)
        {
        }

        /// <summary>
        /// Mirrors the mode into the state manager so both sides agree, and re-enables IO checking.
        /// </summary>
        public void SetIoCheckMode(bool isApi)
        {
            IsApi = isApi;
            stateManager.IsApi = isApi;
            stateManager.IsIOCheckEnabled = true;
        }

        /// <summary>
        /// After a memory card failure it only repeats the error message; the flag is already set,
        /// so nothing is stopped again. Otherwise, after user confirmation, it configures the
        /// session and starts the processor. On failure it shows the decoded error and leaves the
        /// state manager unchanged.
        /// </summary>
        public void StartIoCheck(object parameter)
        {
            OmsLogger.Info("Start IO Test.");

            if (memoryCardFailed)
            {
                StopIoCheckWhenMemoryCardFails();
                return;
            }
            if (stateManager.RequestConfirmation())
            {
                IsCollectingData = true;
                // Set before Configure, so even a failed configuration leads to a factory reset on
                // dispose.
                omsConfigured = true;
                var settings = ioCheckOmsSettings.CreateDeviceSettings(Device, stateManager.UseFailSafe);
                var result = omsManager.Configure(new List<OmsDeviceConfig> { settings });
                if (result.IsFailure)
                {
                    var errorResult = errorDecoder.GetErrorResult(result);
                    var error = errorResult.IsSuccess ? errorResult.Value : errorResult.ErrorMessage;
                    messageBoxService.ShowError(Resources.Msg_IoCheckerApplication_IoCheckManager_IoTestProblemTitle, error);
                    IsCollectingData = false;
                    return;
                }
                // Ranges are resolved before the processor starts reading data.
                UpdateModuleState(true);
                omsDataProcessor.Start();
                stateManager.IsRunning = true;
                stateManager.State = IOCheckState.IOChecking;
                stateManager.IsAREstablished = true;
                stateManager.IsControlEnabled = true;
                IsCollectingData = false;
            }
        }

        /// <summary>
        /// IsDisabled is recomputed on both start and stop for fail-safe modules and for Unknown or
        /// Failsafe categories; ranges are resolved only on start.
        /// </summary>
        private void UpdateModuleState(bool startIoTest)
        {
            OmsLogger.Info("Update module state.");

            foreach (var ioCheckerModule in dataManager.Modules)
            {
                if (startIoTest)
                {
                    ioCheckerModule.ResolveRanges();
                }
                ioCheckerModule.IsDisabled = ioCheckerModule.Module.IsFailSafe || ioCheckerModule.Category == IoCheckerModuleCategory.Unknown ||
                                             ioCheckerModule.Category == IoCheckerModuleCategory.Failsafe;
            }
        }

        /// <summary>
        /// Shows the communication error on every call, but only the first failure stops and
        /// disposes the test; the flag then stays set until the next module load.
        /// </summary>
        public void StopIoCheckWhenMemoryCardFails()
        {
            OmsLogger.Info("Stop IO Test after communication fails.");
            messageBoxService.ShowError(Resources.Msg_IoCheckerApplication_IoCheckManager_CommunicationFailed_Title,
                                        Resources.Msg_IoCheckerApplication_IoCheckManager_CommunicationFailed_Msg);
            if (!memoryCardFailed)
            {
                StopIoCheck(null);
                DisposeIoCheck();
            }
            memoryCardFailed = true;
        }

        /// <summary>
        /// Stops only while a test is running, so calls in any other state have no effect.
        /// </summary>
        public void StopIoCheckWhenSwitchInStop()
        {
            OmsLogger.Info("Stop IO Test when switch is in not in RUN state.");

            if (stateManager.IsRunning)
            {
                messageBoxService.ShowError(Resources.Msg_IoCheckerApplication_IoCheckManager_CpuNotInRunMode_Title,
                                            Resources.Msg_IoCheckerApplication_IoCheckManager_CpuNotInRunMode_Msg);
                StopIoCheck(null);
            }
        }

        /// <summary>
        /// The processor is stopped on the calling thread, and the state reset then runs
        /// synchronously on the dispatcher. Idle is written only when the state differs from it.
        /// </summary>
        public void StopIoCheck(object parameter)
        {
            OmsLogger.Info("Stop IO Test.");

            omsDataProcessor.Stop();

            dispatcher.Invoke(() =>
            {
                stateManager.IsRunning = false;
                stateManager.IsAREstablished = false;
                stateManager.IsControlEnabled = true;
                UpdateModuleState(false);
                if (stateManager.State != IOCheckState.Idle)
                {
                    stateManager.State = IOCheckState.Idle;
                }
            });
        }

        public void SubscribeEvents(bool addHandler)
        {
        }

        /// <summary>
        /// Fails with a message when the memory card is write- or read/write-protected; otherwise
        /// the result of the PG/PC install check is returned unchanged.
        /// </summary>
        public Result CanInitializeIoCheck(IDevice device)
        {
            OmsLogger.Info("Can initialize IO Test.");

            if (device.IsOmsReadWriteProtected || device.IsOmsWriteProtected)
            {
                var title = Resources.Msg_IoCheckerApplication_IoCheckManager_CpuMemoryCardProtectedTitle;
                var message = Resources.Msg_IoCheckerApplication_IoCheckManager_CpuMemoryCardProtectedMessage;
                var args = new IoCheckEventArgs(title, message, EventSeverity.Error,
                    IoTestMessageType.MemoryCardProtected);
                ShowIoCheckMessage(args);

                return Result.Fail(message);
            }
            return pgPcChecker.CheckPGPCInstall("");
        }
        /// <summary>
        /// Uses a null-conditional call, so disposal goes ahead even if the processor field was
        /// never set.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            OmsLogger.Debug($"OmsDataProcessor On Dispose.");
            omsDataProcessor?.Dispose();
        }
    }
}
