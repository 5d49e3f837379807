/*
 * Serves an external IO-test interface on top of the IO-check manager: it decides whether a
 * station can be tested, turns devices, modules, channels and diagnostics into API objects,
 * applies module parameters read from XML, and starts or stops the test. The expected order is
 * Initialize, then SetParameters or SetParametersFilePath, which match parameter modules to the
 * selected device's modules before writing values into them, then StartIoTest and later
 * StopIoTest. StartIoTest subscribes to the state manager, the IO-check manager and the fail-safe
 * modules, and StopIoTest removes those handlers again. The two private flags track a start
 * handshake and raise IoTestStartFinished once control is enabled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ModulesInterop;
using Prism.Events;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Velteza.Common.Base;
using Velteza.Gsdml.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.Domain.IoTestApi;
using Dorroro.IoCheckerApplication.Events;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Domain;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiChannelHandlers.Factories;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.DiagnosticsRequestParameters;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Domain;
using Dorroro.IoCheckerApplication.IoTestManagers.ApiDiagnosticsHandlers.Factories;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.IoCheckerApplication.IoTestManagers
{
    /// <summary>
    /// Both handlers come from factories inside the constructor rather than from the caller, so
    /// every instance owns its own channel and diagnostics converters.
    /// </summary>
    public class IoTestApiManager : IIoTestApiManager
    {
        private readonly IIoCheckDataManager dataManager;
        private readonly IIoCheckManager ioCheckManager;
        private readonly IIoCheckerStateManager stateManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IAlarmLogger alarmLogger;
        private readonly IApiChannelHandler channelHandler;
        private readonly IApiDiagnosticsHandler diagnosticsHandler;
        /// <summary>
        /// Set by StartIoTest just before StartIoCheck and cleared when the start handshake
        /// completes; while false, state-manager changes are ignored.
        /// </summary>
        private bool checkIoTestState;
        /// <summary>
        /// Records that IsControlEnabled went false after a start was requested, so a later true
        /// can be recognised as the end of the start.
        /// </summary>
        private bool ioTestStarting;
        /// <summary>
        /// Raised once per completed start handshake, from StateManagerPropertyChanged.
        /// </summary>
        public event EventHandler IoTestStartFinished;

        public IoTestApiManager(IIoCheckManager ioCheckManager, IIoCheckerStateManager stateManager,
            IIoCheckDataManager dataManager, IEventAggregator eventAggregator, IAlarmLogger alarmLogger)
        {
            this.dataManager = dataManager;
            this.ioCheckManager = ioCheckManager;
            this.stateManager = stateManager;
            this.eventAggregator = eventAggregator;
            this.alarmLogger = alarmLogger;
            channelHandler = new ApiChannelHandlerFactory().Create();
            diagnosticsHandler = new ApiDiagnosticsHandlerFactory().Create();
        }

        /// <summary>
        /// Runs only the two static checks, role and supported device ID; IsStationIoTestReady
        /// repeats them before its runtime checks.
        /// </summary>
        public Result IsStationIoTestPossible(IDevice device)
        {
            if (device.InterfaceRole != Velteza.Scanner.Domain.ScannerInterfaceRole.Device)
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_StationNotDevice);
            }

            // A device is supported only if its DeviceID appears in ExtraTreatment.IoCheckDevices.
            if (!Velteza.Scanner.Domain.Utils.ExtraTreatment.IoCheckDevices.Contains(device.DeviceID))
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_StationNotInSupportedList);
            }

            return Result.Ok();
        }

        /// <summary>
        /// The checks run in a fixed order and the first one that fails decides the message, so a
        /// connected station reports the connection even if its network parameters are also unset.
        /// </summary>
        public Result IsStationIoTestReady(IDevice device)
        {
            if (device.InterfaceRole != Velteza.Scanner.Domain.ScannerInterfaceRole.Device)
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_StationNotDevice);
            }

            if (!Velteza.Scanner.Domain.Utils.ExtraTreatment.IoCheckDevices.Contains(device.DeviceID))
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_StationNotInSupportedList);
            }

            // Any existing AR connection blocks the test; the message names only the first
            // connection's initiator station.
            if (device.ArData.ArConnections.Any())
            {
                return Result.Fail(string.Format(Resources
                    .Error_IoCheckerApplication_IoTestApiManager_IsStationIoTestReady_AlreadyConnectedToCpu,
                    device.ArData.ArConnections.First().ReadableInitiatorStationName));
            }

            if (!device.IsDcpEditable)
            {
                return Result.Fail(Resources
                    .Error_IoCheckerApplication_IoTestApiManager_IsStationIoTestReady_DeviceNotInLocalNetwork);
            }

            if (string.IsNullOrEmpty(device.NameOfStation) || device.IPAddress == "0.0.0.0" ||
                device.NetworkMask == "0.0.0.0")
            {
                return Result.Fail(Resources
                    .Error_IoCheckerApplication_IoTestApiManager_IsStationIoTestReady_NetworkparametersNotSetProperly);
            }

            // Duplicate-name or duplicate-IP flags in RunState make the station not ready even
            // when its parameters are set.
            if ((device.RunState.HasFlag(DeviceTopologyState.DuplicatedName)) ||
                (device.RunState.HasFlag(DeviceTopologyState.DuplicatedName)) ||
                (device.RunState.HasFlag(DeviceTopologyState.DuplicatedIp)))
            {
                return Result.Fail(Resources
                    .Error_IoCheckerApplication_IoTestApiManager_IsStationIoTestReady_NetworkparametersNotSetProperlyAndDuplicid);
            }

            // The message carries the count of uncategorised modules; for example, two modules
            // with Category NotSet produce a message formatted with 2.
            if (device.Modules.Any(p => p.Category == ModuleCategory.NotSet))
            {
                List<IModule> modulesWithUnknownCategory = device.Modules.Where(p => p.Category == ModuleCategory.NotSet).ToList();
                return Result.Fail(string.Format(Resources.Error_IoCheckerApplication_IoTestApiManager_IsStationIoTestReady_UnknownModuleCategory, modulesWithUnknownCategory.Count));
            }

            return Result.Ok();
        }

        /// <summary>
        /// Id is the station's position in allStations, not in stations, so ids stay stable across
        /// filtered lists; a station missing from allStations gets -1 from IndexOf.
        /// </summary>
        public IList<IoTestApiStation> GetIoTestApiStations(IList<IDevice> stations, IList<IDevice> allStations)
        {
            IList<IoTestApiStation> ioTestStations = new List<IoTestApiStation>();

            foreach (IDevice station in stations)
            {
                // Both checks run for every station and are reported as the strings "True" or
                // "False", not as booleans.
                string isIoTestPossible = IsStationIoTestPossible(station).IsSuccess ? "True" : "False";
                string isIoTestReady = IsStationIoTestReady(station).IsSuccess ? "True" : "False";

                IoTestApiStation ioTestStation = new IoTestApiStation
                {
                    Id = allStations.IndexOf(station),
                    NameOfStation = station.ReadableNameOfStation,
                    StationType = station.DeviceType,
                    MacAddress = station.ChassisId,
                    IpAddress = station.IpAddress,
                    SubnetMask = station.NetworkMask,
                    GatewayIpAddress = station.GatewayIp,
                    IsIoTestPossible = isIoTestPossible,
                    IsIoTestReady = isIoTestReady
                };

                ioTestStations.Add(ioTestStation);
            }

            return ioTestStations;
        }

        /// <summary>
        /// Slot is ModuleIndex cast to ushort and Category is the enum member's name as text.
        /// </summary>
        public IList<IoTestApiModule> GetIoTestApiModules(IList<IModule> modules)
        {
            IList<IoTestApiModule> ioTestModules = new List<IoTestApiModule>();

            foreach (IModule module in modules)
            {
                IoTestApiModule ioTestModule = new IoTestApiModule
                {
                    Slot = (ushort)module.ModuleIndex,
                    Name = module.ModuleName,
                    Category = module.Category.ToString()
                };

                ioTestModules.Add(ioTestModule);
            }

            return ioTestModules;
        }

        /// <summary>
        /// Switches into IO-check mode and fail-safe use only when CanInitializeIoCheck succeeds;
        /// onInitializeSuccess is handed on to InitializeIoCheck, so when it runs depends on the
        /// IO-check manager.
        /// </summary>
        public Result Initialize(IDevice device, Action onInitializeSuccess)
        {
            // When this check fails, nothing is changed and only a generic failure message is
            // returned.
            if (ioCheckManager.CanInitializeIoCheck(device).IsSuccess)
            {
                ioCheckManager.SetIoCheckMode(true);
                stateManager.UseFailSafe = true;
                ioCheckManager.InitializeIoCheck(device, onInitializeSuccess);
                return Result.Ok();
            }

            return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_Initialize_Failed);
        }

        /// <summary>
        /// Requires a selected device, which parses the XML string into parameter modules; matching
        /// and applying then run through MatchModuleParameters.
        /// </summary>
        public Result SetParameters(string xmlParameters)
        {
            if (dataManager.Device == null)
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_SetParameters_Failed);
            }

            SerializableCollection<IModule> parameterModules = dataManager.Device.ParseModuleParameters(xmlParameters);

            if (dataManager.Modules != null)
            {
                return MatchModuleParameters(parameterModules);
            }

            return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_SetParameters_Failed);
        }

        /// <summary>
        /// Same flow as SetParameters, but the device loads the XML from a file and a missing
        /// device gets its own message.
        /// </summary>
        public Result SetParametersFilePath(string xmlParametersFilePath)
        {
            if (dataManager.Device == null)
            {
                return Result.Fail(Resources
                    .Error_IoCheckerApplication_IoTestApiManager_SetParametersFilePath_DeviceNotSelected);
            }
            
            SerializableCollection<IModule> parameterModules = dataManager.Device.LoadModuleParameters(xmlParametersFilePath);

            if (dataManager.Modules != null)
            {
                return MatchModuleParameters(parameterModules);
            }

            return Result.Fail(Resources
                .Error_IoCheckerApplication_IoTestApiManager_SetParametersFilePath_Failed);
        }

        /// <summary>
        /// Channels are ordered by AbsoluteChannelNumber; any channel the handler cannot convert is
        /// dropped, and the result is Ok even when the list ends up empty.
        /// </summary>
        public Result<IList<IoTestApiChannel>> GetChannels(IModule module)
        {
            IOrderedEnumerable<IChannelViewModel> channels = ioCheckManager.GetModuleChannels(module).OrderBy(p => p.AbsoluteChannelNumber);
            IList<IoTestApiChannel> ioTestChannels = new List<IoTestApiChannel>();

            foreach (IChannelViewModel channel in channels)
            {
                Result<IoTestApiChannel> ioTestChannelResult = channelHandler.ConvertToIoTestChannel(new ApiChannelData{Channel = channel});

                if (ioTestChannelResult.IsSuccess)
                {
                    ioTestChannels.Add(ioTestChannelResult.Value);
                }
            }

            return Result.Ok(ioTestChannels);
        }

        /// <summary>
        /// channelId is compared with AbsoluteChannelNumber, the same numbering GetChannels sorts
        /// by; a found channel yields whatever result the handler's conversion gives.
        /// </summary>
        public Result<IoTestApiChannel> GetChannel(IModule module, int channelId)
        {
            IChannelViewModel channel =
                ioCheckManager.GetModuleChannels(module).FirstOrDefault(p => p.AbsoluteChannelNumber == channelId);

            if (channel != null && channel != null)
            {
                return channelHandler.ConvertToIoTestChannel(new ApiChannelData { Channel = channel});
            }

            return Result.Fail<IoTestApiChannel>(Resources.Error_IoCheckerApplication_IoTestApiManager_ModuleNotFound);
        }

        /// <summary>
        /// Only output channels can be written; the value is passed as text to the channel handler,
        /// which decides how it is interpreted and whether it succeeds.
        /// </summary>
        public Result SetChannel(IModule module, int channelId, string value)
        {
            IChannelViewModel channel =
                ioCheckManager.GetModuleChannels(module).FirstOrDefault(p => p.AbsoluteChannelNumber == channelId);

            if (channel != null)
            {
                if (!channel.IsOutput)
                {
                    return Result.Fail<IModuleChannel>(string.Format(Resources.Error_IoCheckerApplication_IoTestApiManager_SetChannel_ModuleNotOutput,
                        channelId, module.ModuleIndex));
                }

                return channelHandler.SetChannelValue(new ApiChannelData
                    { Channel = channel, ChannelValue = value });
            }

            return Result.Fail<IModuleChannel>(Resources.Error_IoCheckerApplication_IoTestApiManager_ModuleNotFound);
        }

        /// <summary>
        /// Collects diagnostics from two sources, the alarm log and the selected device's
        /// diagnostic entries, converts each through the diagnostics handler and skips entries it
        /// cannot convert.
        /// </summary>
        public Result<IList<IoTestApiDiagnostics>> GetDiagnostics()
        {
            IList<IoTestApiDiagnostics> ioTestDiagnosticsAll = new List<IoTestApiDiagnostics>();

            // Sorting here orders entries only within the alarm source; the final sort below sets
            // the combined order.
            IList<IAlarmLogEntry> alarmLogs = alarmLogger.AlarmLogEntries.OrderByDescending(p => p.TimeStamp).ToList();

            foreach (IAlarmLogEntry alarmLog in alarmLogs)
            {
                Result<IoTestApiDiagnostics> ioTestDiagnosticsResult = diagnosticsHandler.ConvertToApiDiagnostics(
                    new AlarmDiagnosticsRequestParameters
                    {
                        AlarmLogEntry = alarmLog
                    });

                if(ioTestDiagnosticsResult.IsSuccess)
                {
                    ioTestDiagnosticsAll.Add(ioTestDiagnosticsResult.Value);
                }
            }

            // Reads dataManager.Device directly, so a device must be selected before diagnostics
            // are requested.
            IList<DiagnosticEntry> diagnosticEntries = dataManager.Device.DiagnosticEntries.OrderByDescending(p => p.TimeStamp).ToList();

            foreach (DiagnosticEntry diagnosticEntry in diagnosticEntries)
            {
                Result<IoTestApiDiagnostics> ioTestDiagnosticsResult = diagnosticsHandler.ConvertToApiDiagnostics(
                    new DiagnosticsEntryRequestParameters
                    {
                        DiagnosticEntry = diagnosticEntry
                    });

                if (ioTestDiagnosticsResult.IsSuccess)
                {
                    ioTestDiagnosticsAll.Add(ioTestDiagnosticsResult.Value);
                }
            }

            // Fills in module names by matching Slot against ModuleIndex; entries whose slot has
            // no module keep the name set by the handler.
            foreach (IoTestApiDiagnostics diagnosticEntry in ioTestDiagnosticsAll)
            {
                IoCheckerModule module =
                    dataManager.Modules.FirstOrDefault(p => p.Module.ModuleIndex == diagnosticEntry.Slot);

                if (module != null)
                {
                    diagnosticEntry.ModuleName = module.Module.ModuleName;
                }
            }

            // Sorts both sources together by timestamp, newest first, so alarm and device entries
            // are interleaved.
            ioTestDiagnosticsAll = ioTestDiagnosticsAll.OrderByDescending(p => p.TimeStamp).ToList();
            return Result.Ok(ioTestDiagnosticsAll);
        }

        /// <summary>
        /// Builds the full diagnostics list and keeps only entries whose Slot equals the module's
        /// SlotNumber; a failed list is returned unchanged.
        /// </summary>
        public Result<IList<IoTestApiDiagnostics>> GetModuleDiagnostics(IModule module)
        {
            Result<IList<IoTestApiDiagnostics>> ioTestDiagnosticsAll = GetDiagnostics();

            if (ioTestDiagnosticsAll.IsSuccess)
            {
                return Result.Ok<IList<IoTestApiDiagnostics>>
                (ioTestDiagnosticsAll.Value.Where(p => p.Slot == module.SlotNumber).ToList());
            }

            return ioTestDiagnosticsAll;
        }

        /// <summary>
        /// The test counts as running exactly while the state manager reports an established AR.
        /// </summary>
        public Result IsIoTestRunning()
        {
            if (!stateManager.IsAREstablished)
            {
                return Result.Fail(Resources.Error_IoCheckerApplication_IoTestApiManager_IsIoTestRunning_NotRunning);
            }

            return Result.Ok();
        }

        /// <summary>
        /// Subscribes before starting so that no state change during the start is missed.
        /// StopIoCheck runs first to restart any running check, and checkIoTestState is set before
        /// StartIoCheck so the IsControlEnabled transitions caused by the start are tracked.
        /// </summary>
        public void StartIoTest()
        {
            Subscribe();

            ioCheckManager.SetIoCheckMode(true);
            stateManager.UseFailSafe = true;
            ioCheckManager.StopIoCheck();
            checkIoTestState = true;
            ioCheckManager.StartIoCheck();
        }

        /// <summary>
        /// Removes the handlers first, then stops and disposes the check and leaves IO-check mode;
        /// UseFailSafe is left as it is.
        /// </summary>
        public void StopIoTest()
        {
            Unsubscribe();

            ioCheckManager.StopIoCheck();
            ioCheckManager.DisposeIoCheck();
            ioCheckManager.SetIoCheckMode(false);
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling StartIoTest again does not
        /// register it twice. The weak event manager avoids strong references from the sources to
        /// this object. The casts need stateManager and each module to implement
        /// INotifyPropertyChanged.
        /// </summary>
        private void Subscribe()
        {
            WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((System.ComponentModel.INotifyPropertyChanged)stateManager, "PropertyChanged", StateManagerPropertyChanged);
            WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((System.ComponentModel.INotifyPropertyChanged)stateManager, "PropertyChanged", StateManagerPropertyChanged);

            WeakEventManager<IIoCheckManager, IoCheckEventArgs>.RemoveHandler(ioCheckManager, "IoCheckEvent", HandleIoCheckEvent);
            WeakEventManager<IIoCheckManager, IoCheckEventArgs>.AddHandler(ioCheckManager, "IoCheckEvent", HandleIoCheckEvent);

            // Only fail-safe modules are watched, because ModulePropertyChanged reacts to
            // F-address and diagnostic changes.
            foreach (IoCheckerModule module in dataManager.Modules)
            {
                if (module.Module.IsFailSafe)
                {
                    WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((System.ComponentModel.INotifyPropertyChanged)module.Module, "PropertyChanged", ModulePropertyChanged);
                    WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((System.ComponentModel.INotifyPropertyChanged)module.Module, "PropertyChanged", ModulePropertyChanged);
                }
            }
        }

        /// <summary>
        /// Detects the start as a pair of IsControlEnabled changes. For example, false sets
        /// ioTestStarting, and a later true clears both flags and raises IoTestStartFinished once.
        /// A true with no false before it does nothing.
        /// </summary>
        private void StateManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (checkIoTestState)
            {
                if (e.PropertyName == "IsControlEnabled")
                {
                    if (!stateManager.IsControlEnabled)
                    {
                        ioTestStarting = true;
                    }

                    if (ioTestStarting && stateManager.IsControlEnabled)
                    {
                        checkIoTestState = false;
                        ioTestStarting = false;
                        IoTestStartFinished?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors Subscribe so that after StopIoTest no state, IO-check or module events reach
        /// this manager.
        /// </summary>
        private void Unsubscribe()
        {
            WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((System.ComponentModel.INotifyPropertyChanged)stateManager, "PropertyChanged", StateManagerPropertyChanged);

            WeakEventManager<IIoCheckManager, IoCheckEventArgs>.RemoveHandler(ioCheckManager, "IoCheckEvent", HandleIoCheckEvent);

            foreach (IoCheckerModule module in dataManager.Modules)
            {
                if (module.Module.IsFailSafe)
                {
                    WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((System.ComponentModel.INotifyPropertyChanged)module.Module, "PropertyChanged", ModulePropertyChanged);
                }
            }
        }

        /// <summary>
        /// Forwards every IO-check event except hidden ones to subscribers of
        /// IoTestApiMessageEvent.
        /// </summary>
        private void HandleIoCheckEvent(object sender, IoCheckEventArgs eventArgs)
        {
            if (eventArgs.Severity != EventSeverity.Hidden)
            {
                eventAggregator.GetEvent<IoTestApiMessageEvent>().Publish(eventArgs);
            }

        }

        private void ModulePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Whenever any module's IsFAddressConsistent changes and all fail-safe modules are
            // consistent, the device's "consistent" message is published, so it can be sent more
            // than once.
            if (e.PropertyName == "IsFAddressConsistent")
            {
                if(!dataManager.Modules.Any(p => p.Module.IsFailSafe && !p.Module.IsFAddressConsistent))
                {
                    eventAggregator.GetEvent<IoTestApiMessageEvent>().Publish(dataManager.Device.GetFAddressesConsistantArgs());
                }
            }

            // Diagnostic changes are reported as F-address processing only in API mode with an
            // established AR.
            if (e.PropertyName == "DiagnosticEntries" && stateManager.IsApi && stateManager.IsAREstablished)
            {
                eventAggregator.GetEvent<IoTestApiMessageEvent>().Publish(dataManager.Device.GetFAddressesProcessingArgs());
            }
        }

        /// <summary>
        /// Matches parsed parameter modules to the device's modules and applies them only when the
        /// match is complete.
        /// </summary>
        private Result MatchModuleParameters(IList<IModule> moduleParameters)
        {
            bool mapped = true;

            // Earlier assignments are cleared first so that parameters from a previous call cannot
            // survive a new one.
            foreach (IoCheckerModule module in dataManager.Modules)
            {
                module.ParametersModule = null;
            }

            foreach (IModule parameterModule in moduleParameters)
            {
                // A parameter module matches only a module with the same ModuleIndex and
                // OrderNumber; if two parameter modules share both, the later one replaces the
                // earlier.
                IoCheckerModule module  = dataManager.Modules.FirstOrDefault(m => m.Module.ModuleIndex == parameterModule.ModuleIndex && parameterModule.OrderNumber == m.Module.OrderNumber);

                if (module != null)
                {
                    module.ParametersModule = parameterModule;
                }
                else
                {
                    // An unmatched parameter module fails the whole mapping, but the loop
                    // continues and still assigns the remaining ones.
                    mapped = false;
                }
            }

            // Every module that takes part in the test must receive parameters. Only Unsupported
            // modules may be left without any.
            if (dataManager.Modules.Any(m => m.ParametersModule == null && m.Category != IoCheckerModuleCategory.Unsupported))
            {
                mapped = false;
            }

            // Values are written into the modules only when every parameter module found a target
            // and every non-Unsupported module got parameters.
            if (mapped)
            {
                return ApplyModuleConfigurations();
            }

            return Result.Fail(Resources
                .Error_IoCheckerApplication_IoTestApiManager_MatchModuleParameters_ModulesDoNotMatchParameters);
        }

        /// <summary>
        /// Copies virtual submodule choices and parameter values from each assigned parameter
        /// module into its device module. It returns on the first mismatch, so modules handled
        /// before that point keep their new values.
        /// </summary>
        private Result ApplyModuleConfigurations()
        {
            if (dataManager.Modules != null)
            {
                foreach (IoCheckerModule module in dataManager.Modules)
                {
                    if (module.ParametersModule != null)
                    {
                        if (module.ParametersModule.SelectedVirtualSubmoduleItem != null)
                        {
                            // The virtual submodule is chosen by Id from the device module's own
                            // list, so a stored Id with no match leaves the selection null.
                            module.SelectedVirtualSubmodule = (module.Module.VirtualSubmoduleItems.FirstOrDefault(p => p.Id == module.ParametersModule.SelectedVirtualSubmoduleItem.Id));
                        }

                        // The submodule counts must be equal; the message names the ModuleIndex of
                        // the module that differs.
                        if (module.Module.Submodules.Count != module.ParametersModule.Submodules.Count)
                        {
                            return Result.Fail(string.Format(Resources
                                .Error_IoCheckerApplication_IoTestApiManager_ApplyModuleConfigurations_SubmoduleCountDifferent,
                                module.Module.ModuleIndex));
                        }

                        if (module.ParametersModule.ConfigurationRecords != null)
                        {
                            foreach (ConfigurationRecord record in module.ParametersModule.ConfigurationRecords.Records)
                            {
                                // A record is paired by both Index and position in its list. For
                                // example, a parameter record at position 1 with Index 5 matches
                                // only a module record at position 1 whose Index is also 5.
                                int indexOfRecord = module.ParametersModule.ConfigurationRecords.Records.IndexOf(record);
                                ConfigurationRecord moduleRecord = module.Module.ConfigurationRecords.Records.FirstOrDefault(r => r.Index == record.Index && indexOfRecord == module.Module.ConfigurationRecords.Records.IndexOf(r));

                                if (moduleRecord != null)
                                {
                                    foreach (ModuleParameter parameter in record.Parameters)
                                    {
                                        // Parameters are matched by TextId; a parameter with no
                                        // TextId match is skipped without error.
                                        List<ModuleParameter> moduleParameters = moduleRecord.Parameters.Where(p => p.TextId == parameter.TextId).ToList();

                                        ModuleParameter moduleParameter = moduleParameters.FirstOrDefault();
                                        // When several module parameters share a TextId, the match
                                        // falls back to Id; if none has that Id, the value is not
                                        // applied.
                                        if (moduleParameters.Count > 1)
                                        {
                                            moduleParameter =  moduleRecord.Parameters.FirstOrDefault(p => p.Id == parameter.Id);
                                        }

                                        if (moduleParameter != null)
                                        {
                                            // The value is written into the device's own module
                                            // parameter, so the change is kept after this method
                                            // returns.
                                            moduleParameter.Value = parameter.Value;
                                        }
                                    }
                                }
                                else
                                {
                                    // A parameter record with no matching module record fails the
                                    // whole apply step.
                                    return Result.Fail(Resources
                                        .Error_IoCheckerApplication_IoTestApiManager_ApplyModuleConfigurations_ModulesDoNotMatchParameters);
                                }
                            }
                        }
                    }
                }
            }

            return Result.Ok();
        }
    }
}
