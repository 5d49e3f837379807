using ModulesInterop;
using ModulesInterop.DataItemProcessing.Domain;
using ModulesInterop.DataItemProcessing.Factories;
using Prism.Events;
using Prism.Ioc;
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.Domain.Interfaces;
using Dorroro.EventLogging;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerApplication.ControllerConfiguration;
using Dorroro.IoCheckerApplication.Properties;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Common.Interfaces;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Network.Communication.Utilities;
using Velteza.Network.Controller.Builders;
using Velteza.Network.Controller.Builders.Domain;
using Velteza.Network.Controller.Domain;
using Velteza.Network.Profinet.Configurations;
using Velteza.Network.Profinet.Configurations.Domain;
using Velteza.Network.Profinet.Domain;
using Velteza.Network.Profinet.Domain.DataTables;
using Velteza.Network.Profinet.Domain.Parameters;
using Velteza.Network.Profinet.Domain.Parameters.Pnio;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using IoTestLogger = Dorroro.Common.Logging.DorroroLogger;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// Drives one controller connection to Device for an IO test. It feeds cyclic input to the
    /// module views, pushes edited outputs to the device, issues the module records and reacts to
    /// alarms and module diff blocks. Device callbacks are marshalled onto the dispatcher captured
    /// in the constructor.
    /// </summary>
    public class IoCheckIocDataProcessor : IDisposable
    {
        private readonly Dictionary<DataItem, IModule> dataItems = new Dictionary<DataItem, IModule>();
        private ObservableCollection<IoCheckerModule> modules;
        private readonly Dispatcher dispatcher;
        private object processRecordsLock = new object();
        private BacklogDataTable<IRequestParameters> backlogTable = new BacklogDataTable<IRequestParameters>();

        private bool diagnosisAvailable;
        private bool isStarted;
        private readonly ICommunicationManager communicationManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IIoTestModuleSettings ioTestModuleSettings;
        private readonly INetworkCoreManager networkCoreManager;
        private IDataItemProcessor dataItemProcessor;
        private Timer diagBufferUpdateTimer;
        private IProfinetController controller;

        public IoCheckIocDataProcessor(IEventAggregator eventAggregator, ICommunicationManager communicationManager, IIoCheckerStateManager stateManager, IEventLogger eventLogger, IAlarmLogger alarmLogger, IIoTestModuleSettings ioTestModuleSettings, INetworkCoreManager networkCoreManager, ILanguageManager languageManager)
        {
            // Captures the constructing thread's dispatcher, so this must be built on the UI
            // thread for the StateManager and Modules updates below to run there.
            dispatcher = Dispatcher.CurrentDispatcher;
            StateManager = stateManager;
            AlarmLogger = alarmLogger;
            EventLogger = eventLogger;
            ArDecoder = new ArDecoder(languageManager);
            this.communicationManager = communicationManager;
            this.eventAggregator = eventAggregator;
            this.ioTestModuleSettings = ioTestModuleSettings;
            this.networkCoreManager = networkCoreManager;
            IODataReader = new IoCheckIocDataReader();
            dataItemProcessor = new DataItemProcessorFactory().Create();

            // 500 ms debounce for diagnostic buffer fetches. ProcessAlarm restarts it and the
            // Elapsed handler turns it off again.
            diagBufferUpdateTimer = new Timer(500);
            diagBufferUpdateTimer.Elapsed += DiagBufferUpdateTimer_Elapsed;
        }

        public void InitializeNetwork()
        {
            if (controller == null)
            {
                // Created once and kept for later runs. The cast throws if networkCoreManager is
                // not an IScannerNetworkCoreManager.
                controller = new ProfinetController(((IScannerNetworkCoreManager)networkCoreManager).ProfinetManager);
            }
        }

        public IDevice Device
        {
            get;
            set;
        }

        public ObservableCollection<IoCheckerModule> Modules
        {
            get => modules;
            set => modules = value;
        }

        public IAlarmLogger AlarmLogger
        {
            get;
            set;
        }
        public IEventLogger EventLogger
        {
            get;
            set;
        }

        public IIoCheckerStateManager StateManager
        {
            get;
            set;
        }

        public ArDecoder ArDecoder
        {
            get;
            set;
        }

        public IoCheckIocDataReader IODataReader
        {
            get;
            set;
        }

        /// <summary>
        /// Needs InitializeNetwork to have been called and Modules to be set, because
        /// RegisterCallbacks iterates Modules without a null check.
        /// </summary>
        public void Start(IIoCheckerProcessingData ioCheckerProcessingData)
        {
            // Resets the per-run flags so the diagnostic buffer is fetched once and the failure
            // message is published once in this run.
            diagnosisAvailable = false;
            isStarted = true;
            // Outstanding requests from an earlier run would keep ProcessRecords from issuing any
            // record while the backlog is not empty.
            backlogTable.Clear();
            // Detaching first keeps a second Start from adding a duplicate PropertyChanged handler
            // to each output item.
            UnregisterCallbacks();
            RegisterCallbacks();
            AlarmLogger.AlarmLogEntries.Clear();

            IoTestLogger.Debug("Start IO TestIoCheckIocDataProcessor Start");
            IoTestConfigurationController configController = new IoTestConfigurationController(Device, Modules, ioCheckerProcessingData);
            configController.Serialize(ioCheckerProcessingData.ConfigurationPath);

            // create configuration
            IProfinetControllerConfiguration config = new ProfinetControllerConfigurationBuilder(configController).Build();

            // add action callbacks
            config.Devices.FirstOrDefault().Actions.Connected = DeviceConnected;
            // Only the first configured device receives these callbacks.
            config.Devices.FirstOrDefault().Actions.ConnectionFailed = DeviceConnectionFailed;
            config.Devices.FirstOrDefault().Actions.Disconnected = DeviceDisconnected;
            config.Devices.FirstOrDefault().Actions.IoDataReceived = IoDataReceived;
            config.Devices.FirstOrDefault().Actions.IoDataSent = IoDataSent;
            config.Devices.FirstOrDefault().Actions.AlarmReceived = AlarmReceived;
            config.Devices.FirstOrDefault().Actions.ModuleDiffBlockReceived = ModuleDiffBlockReceived;

            // The callbacks must be attached before Init and Connect, so events raised while
            // connecting are not lost.
            controller.Init(config);
            controller.Connect();
        }

        private void DeviceConnectionFailed(IProfinetDevice obj)
        {
            // Invoke blocks the controller's thread until the state is applied on the UI thread.
            dispatcher.Invoke(() =>
            {
                // Passing through true makes the drop to false a real change even when the flag
                // was already false. Observers that react only to changes still see the failure.
                StateManager.IsAREstablished = true;
                StateManager.IsAREstablished = false;
                StateManager.IsControlEnabled = true;
            });
        }

        private void DeviceConnected(IProfinetDevice obj)
        {
            dispatcher.Invoke(() =>
            {
                StateManager.IsAREstablished = true;
                StateManager.IsControlEnabled = true;
            });
        }

        private void DeviceDisconnected(IProfinetDevice device)
        {
            dispatcher.Invoke(() =>
            {
                StateManager.IsAREstablished = true;
                StateManager.IsAREstablished = false;
                StateManager.IsControlEnabled = true;
            });
        }

        private void ModuleDiffBlockReceived(IProfinetDevice device, IDeviceModuleDiffBlockData moduleDiffBlock)
        {
            dispatcher.Invoke(() =>
            {
                foreach (var api in moduleDiffBlock.Apis)
                {
                    foreach (var apiModule in api.Modules)
                    {
                        foreach (var submodule in apiModule.Submodules)
                        {
                            // Modules are matched by slot only, so every submodule of a slot
                            // updates the same module.
                            var module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == apiModule.Slot);
                            if (module != null)
                            {
                                // Only the first submodule reporting DiagInfo in a run triggers a
                                // buffer fetch.
                                if (!diagnosisAvailable && submodule.SubmoduleState.DiagInfo)
                                { 
                                    diagnosisAvailable = true;
                                    communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
                                }

                                // Clearing isStarted makes the failure message publish at most
                                // once per run. Stop also clears it, so a diff block arriving
                                // after a user stop stays silent.
                                if (submodule.SubmoduleState.ArInfo > 1 && isStarted)
                                {
                                    isStarted = false;
                                    // BeginInvoke from inside the dispatcher queues this to run
                                    // after the current diff-block handler completes.
                                    dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        StateManager.IsAREstablished = false;
                                        eventAggregator.GetEvent<IoCheckMessageEvent>().Publish(new IoCheckEventArgs(Properties.Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestFailedTitle, Properties.Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestFailedMessage, EventSeverity.Error, IoTestMessageType.Disconnect));
                                    }));
                                }
                                else if (StateManager.IsAREstablished && submodule.SubmoduleState.ArInfo == 1)
                                {
                                    module.OperationState = ModuleState.Ok;
                                }
                            }
                        }
                    }
                }
            });
        }

        private void AlarmReceived(IProfinetDevice device, IDeviceAlarmData data)
        {
            AlarmInfo info = new AlarmInfo()
            {
                AlarmType = (int)data.AlarmType,
                ModuleIdentNumber = (int)data.ModuleIdentNumber,
                SlotNumber = (int)data.Slot,
                SubmoduleIdentNumber = (int)data.SubmoduleIdentNumber,
                SubslotNumber = (int)data.Subslot
            };

            ProcessAlarm(info);
        }

        private void IoDataReceived(IProfinetDevice device)
        {
            // BeginInvoke keeps the receive thread from waiting on the UI. The input is read when
            // the queued action runs, so it reflects the latest cycle. Submodules whose read fails
            // are skipped.
            dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var module in Modules)
                {
                    foreach (var submodule in module.Module.Submodules)
                    {
                        // Slot and subslot are cast to ushort, so values above 65535 wrap.
                        var result = device.GetInputIoData(module.Module.Api, (ushort)module.Module.ModuleIndex, (ushort)submodule.SubslotNumber);
                        if (result.IsSuccess)
                        {
                            IODataReader.ProcessIoData(module, Modules.ToList(), submodule, result.Value.Data, result.Value.Status);
                        }
                    }
                }
            }));
        }

        private void IoDataSent(IProfinetDevice device)
        {
            //Just process device IO records when application state is running
            ProcessRecords(device);
        }

        private void ProcessRecords(IProfinetDevice device)
        {
            dispatcher.Invoke(() =>
            {
                lock (processRecordsLock)
                {
                    // A new batch of requests starts only when every request from the previous
                    // batch has been answered, has failed or has timed out and left the backlog.
                    // With one batch per sent IO cycle, this keeps at most one batch in flight.
                    if (StateManager.IsAREstablished && !backlogTable.Any())
                    {
                        List<IoCheckerModule> modules;
                        // For devices listed in OneModuleDevices, only the last module's records
                        // are requested. Modules must not be empty here, or Last throws.
                        if (ExtraTreatment.OneModuleDevices.Contains(Device.DeviceID))
                        {
                            modules = new List<IoCheckerModule>();
                            modules.Add(Modules.Last());
                        }
                        else
                        {
                            modules = this.Modules.ToList();
                        }

                        foreach (IoCheckerModule moduleItem in modules)
                        {
                            // Modules disabled by a type 3 alarm are skipped until a type 4 alarm
                            // clears the flag.
                            if (moduleItem.IsDisabled)
                            {
                                continue;
                            }

                            List<IModuleRecord> records = moduleItem.ResolveModuleViewModel().GetRecords();
                            foreach (IModuleRecord record in records)
                            {
                                if (record.Type == ModuleRecordTypeEnum.ReadRecord)
                                {
                                    ArReadRequestParameters parameters = new ArReadRequestParameters()
                                    {
                                        ResponseCallback = ReadRecordCallback,
                                        ErrorCallback = RecordErrorCallback,
                                        TimedOutCallback = RecordErrorCallback,
                                        Api = (uint)record.Api,
                                        Slot = (ushort)record.SlotNumber,
                                        Subslot = (ushort)record.SubslotNumber,
                                        DataLength = (uint)record.RecordLength,
                                        Index = (ushort)record.Index,
                                    };

                                    // The backlog stores the parameters returned by ReadRecord,
                                    // because the callbacks remove entries by those same
                                    // parameters.
                                    IRequestParameters returnParameters = device.ReadRecord(parameters);
                                    AddRecordToBacklogRecordBacklog(returnParameters);
                                }

                                if (record.Type == ModuleRecordTypeEnum.WriteRecord)
                                {
                                    ArWriteRequestParameters parameters = new ArWriteRequestParameters()
                                    {
                                        ResponseCallback = WriteRecordCallback,
                                        ErrorCallback = RecordErrorCallback,
                                        TimedOutCallback = RecordErrorCallback,
                                        Api = (uint)record.Api,
                                        Slot = (ushort)record.SlotNumber,
                                        Subslot = (ushort)record.SubslotNumber,
                                        Data = record.RecordData,
                                        Index = (ushort)record.Index,
                                    };

                                    IRequestParameters returnParameters = device.WriteRecord(parameters);
                                    AddRecordToBacklogRecordBacklog(returnParameters);
                                }
                            }
                        }
                    }
                }
            });
        }

        private void ReadRecordCallback(IPacketResponse packetResponse)
        {
            if (packetResponse.Parameters is IArReadRequestParameters parameters)
            {
                // The response is routed by slot. The backlog entry is removed even when no module
                // matches.
                IoCheckerModule module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == parameters.Slot);
                if (module is not null)
                {
                    module.ResolveModuleViewModel().ProcessRecord((int)parameters.Index,
                        packetResponse.Responses.LastOrDefault().Packet.PnioReadResponse().RecordData);
                }

                RemoveRecordFromBacklogRecordBacklog(parameters);
            }
        }

        private void WriteRecordCallback(IPacketResponse packetResponse)
        {
            if (packetResponse.Parameters is IArWriteRequestParameters parameters)
            {
                // Only write responses for these indices are passed to the module view. Other
                // writes only free their backlog entry.
                if (parameters.Index == 0xe1 || parameters.Index == 0xe3 || parameters.Index == 0xB400)
                {
                    IoCheckerModule module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == parameters.Slot);
                    if (module is not null)
                    {
                        module.ResolveModuleViewModel().ProcessRecord((int)parameters.Index,
                            packetResponse.Responses.LastOrDefault().Packet.PnioWriteStatus().Status.ToBytes(false));
                    }
                }

                RemoveRecordFromBacklogRecordBacklog(parameters);
            }
        }

        /// <summary>
        /// Errors and timeouts only free the backlog entry, so the record is requested again with
        /// the next batch.
        /// </summary>
        private void RecordErrorCallback(IRequestParameters parameters)
        {
            RemoveRecordFromBacklogRecordBacklog(parameters);
        }

        private void AddRecordToBacklogRecordBacklog(IRequestParameters parameters)
        {
            backlogTable.Add(new BacklogDataTableEntry<IRequestParameters>(parameters));
        }

        private void RemoveRecordFromBacklogRecordBacklog(IRequestParameters parameters)
        {
            backlogTable.RemoveEntryByUsedParameters(parameters);
        }

        /// <summary>
        /// isStarted is cleared first, so diff blocks arriving during disconnect do not raise the
        /// failure message.
        /// </summary>
        public void Stop()
        {
            isStarted = false;
            // controller is null if InitializeNetwork was never called.
            controller?.Disconnect();

            StateManager.IsAREstablished = false;

            // Zeroes all inputs and outputs before detaching the output handlers.
            UnregisterCallbacks();
        }

        public void Clear()
        {
            if (Modules != null)
            {
                foreach (IoCheckerModule module in Modules)
                {
                    // The views are cleared before the collection is emptied, because afterwards
                    // they can no longer be reached.
                    module.ResolveModuleViewModel().Clear();
                }

                Modules.Clear();
            }

            AlarmLogger?.AlarmLogEntries.Clear();
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }

        #endregion

        public void ProcessAlarm(AlarmInfo alarm)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                // These two alarm types are not logged. Turning Enabled off and on restarts the
                // 500 ms interval, so a burst yields a single fetch. Example: alarms at 0, 200 and
                // 400 ms give one fetch at about 900 ms.
                if (alarm.AlarmType == 1 || alarm.AlarmType == 0x0C)
                {
                    diagBufferUpdateTimer.Enabled = false;
                    diagBufferUpdateTimer.Enabled = true;

                    return;
                }

                AlarmLogEntry loggedAlarm = AlarmLogger.LogAlarm(alarm);
                if (loggedAlarm.Alarm.AlarmType == 3)
                {
                    var module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == loggedAlarm.SlotNumber);
                    if (module != null)
                    {
                        // Each output Value assignment raises PropertyChanged, so with handlers
                        // attached the zeroed values are also written to the controller's output
                        // buffer.
                        ResetOutputs(module.Module);
                        module.IsDisabled = true;
                    }
                }

                if (loggedAlarm.Alarm.AlarmType == 4)
                {
                    var module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == loggedAlarm.SlotNumber);
                    if (module != null)
                    {
                        module.IsDisabled = false;
                    }
                }
            }));
        }

        private void DiagBufferUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled on elapse so each burst fetches only once. Elapsed runs on a thread-pool
            // thread, not on the dispatcher.
            diagBufferUpdateTimer.Enabled = false;
            communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
        }

        public void ResetOutputs(IModule module)
        {
            foreach (Submodule submodule in module.Submodules)
            {
                foreach (DataItem outputItem in submodule.IoDataInfo.Output)
                {
                    // BitArray items hold a byte array of Length bytes. All other items hold a
                    // number.
                    if (module.Category == Velteza.Gsdml.Domain.ModuleCategory.BitArray)
                    {
                        outputItem.Value = new byte[outputItem.Length];
                    }
                    else
                    {
                        outputItem.Value = 0;
                    }
                }
            }
        }

        private void RegisterCallbacks()
        {
            foreach (var module in Modules)
            {
                foreach (var submod in module.Module.Submodules)
                {
                    foreach (DataItem outputItem in submod.IoDataInfo.Output)
                    {
                        // The indexer overwrites instead of throwing when an item is registered
                        // again. The map lets a change to one item rebuild the output of its
                        // owning module.
                        dataItems[outputItem] = module.Module;
                        // A weak handler keeps the output items from holding this processor alive.
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(outputItem, "PropertyChanged", OutputValue_PropertyChanged);
                    }
                }
            }
        }

        private void UnregisterCallbacks()
        {
            if (Modules != null)
            {
                foreach (var module in Modules)
                {
                    foreach (var submod in module.Module.Submodules)
                    {
                        foreach (DataItem item in submod.IoDataInfo.Input)
                        {
                            if (module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.BitArray)
                            {
                                item.Value = new byte[item.Length];
                            }
                            else
                            {
                                item.Value = 0;
                            }
                        }

                        foreach (DataItem item in submod.IoDataInfo.Output)
                        {
                            if (module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.BitArray)
                            {
                                item.Value = new byte[item.Length];
                            }
                            else
                            {
                                item.Value = 0;
                            }

                            // The handler is removed only after the zero assignment, so the zeroed
                            // outputs still reach the controller.
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(item, "PropertyChanged", OutputValue_PropertyChanged);
                        }
                    }
                }
                // The map is cleared only when Modules is set.
                dataItems.Clear();
            }
        }

        private void OutputValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                DataItem dataItem = sender as DataItem;
                if (dataItem != null)
                {
                    SetOutputValues(dataItem);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole output image of every submodule in the item's module, not just the
        /// changed item. Item bytes are concatenated in declared order. Example: items of 1 and 2
        /// bytes give a 3-byte buffer. Submodules without output items are left untouched.
        /// </summary>
        private void SetOutputValues(DataItem dataItem)
        {
            if (dataItems.TryGetValue(dataItem, out IModule module))
            {
                List<byte> outputBytesList = new List<byte>();
                foreach (Submodule submodule in module.Submodules)
                {
                    outputBytesList.Clear();
                    foreach (DataItem outputItem in submodule.IoDataInfo.Output)
                    {
                        byte[] sendBytes = dataItemProcessor.GetDataItemBytes(new DataItemBytesData(outputItem));
                        outputBytesList.AddRange(sendBytes);
                    }
                    if (outputBytesList.Count > 0)
                    {
                        Result<IDeviceIoDataSubmodule> result = controller.Devices.First().GetOutputIoData(module.Api, (ushort)module.ModuleIndex, (ushort)submodule.SubslotNumber);
                        if (result.IsSuccess)
                        {
                            // ToArray copies, so reusing outputBytesList for the next submodule
                            // does not affect the assigned buffer.
                            result.Value.Data = outputBytesList.ToArray();
                        }
                    }
                }
            }
        }
    }
}
