namespace Dorroro.IoCheckerApplication
{
    using ModulesInterop;
    using ModulesInterop.DataItemProcessing.Domain;
    using Dorroro.Domain;
    using Dorroro.Domain.Gsdml;
    using Velteza.Oms.Domain;
    using Velteza.Oms.Logging;
    using Velteza.Oms.Managers;
    using Velteza.Oms.OmsLogEntryDecoders.Domain;
    using Velteza.Scanner.Domain.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// The ioCheck Omsprocessor class.
    /// </summary>
    public class IoCheckOmsDataProcessor : IDisposable
    {
        #region Fields

        /// <summary>
        /// Gui dispatcher.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// oms manager.
        /// </summary>
        private OmsSessionManager omsManager;

        /// <summary>
        /// Alarm logger.
        /// </summary>
        private IAlarmLogger alarmLogger;

        /// <summary>
        /// Io test module settings.
        /// </summary>
        private IIoTestModuleSettings ioTestModuleSettings;

        /// <summary>
        /// Stop io check when switch in stop.
        /// </summary>
        private Action stopIoCheckWhenSwitchInStop;

        /// <summary>
        /// Stop io check when memory card fails.
        /// </summary>
        private Action stopIoCheckWhenMemoryCardFails;

        /// <summary>
        /// Data item processor.
        /// </summary>
        private IDataItemProcessor dataItemProcessor;

        /// <summary>
        /// Log entry decoder.
        /// </summary>
        private ILogEntryDecoder logEntryDecoder;

        /// <summary>
        /// GSDML DataItem to OMS channel(s) mapping.
        /// </summary>
        private Dictionary<DataItem, List<OmsChannel>> ChannelMap;

        /// <summary>
        /// Guards the channel map between the timer thread and the UI thread.
        /// </summary>
        private readonly object channelMapLock = new object();

        /// <summary>
        /// Timer to check Io values.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Gets the modules.
        /// </summary>
        private ObservableCollection<IoCheckerModule> modules;

        /// <summary>
        /// is test started.
        /// </summary>
        private bool isIoTestStarted = false;

        /// <summary>
        /// is com lost.
        /// </summary>
        private bool isCommunicationLost;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IoCheckOmsDataProcessor" /> class.
        /// </summary>
        /// <param name="omsManager">Core manager.</param>
        /// <param name="ioTestModuleSettings">Io test module settings.</param>
        /// <param name="alarmLogger">Alarm Logger.</param>
        /// <param name="stopIoCheckWhenSwitchInStop">Stop the iocheck if cpu switch is not in run state.</param>
        /// <param name="stopIoCheckWhenMemoryCardFails">Stop ioCheck when memory card fails.</param>
        public IoCheckOmsDataProcessor(OmsSessionManager omsManager, IAlarmLogger alarmLogger, IIoTestModuleSettings ioTestModuleSettings, Action stopIoCheckWhenSwitchInStop, Action stopIoCheckWhenMemoryCardFails)
        {
            // keep a reference to the UI thread dispatcher
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.omsManager = omsManager;
            this.alarmLogger = alarmLogger;
            this.ioTestModuleSettings = ioTestModuleSettings;
            this.stopIoCheckWhenSwitchInStop = stopIoCheckWhenSwitchInStop;
            this.stopIoCheckWhenMemoryCardFails = stopIoCheckWhenMemoryCardFails;

            this.dataItemProcessor = new ModulesInterop.DataItemProcessing.Factories.DataItemProcessorFactory().Create();
            this.logEntryDecoder = new Velteza.Oms.OmsLogEntryDecoders.Factories.LogEntryDecoderFactory().Create();
            // System.Timers.Timer raises Elapsed on a thread-pool thread every 256 ms while
            // AutoReset is true, so anything touching the UI has to go through the dispatcher. A
            // tick that takes longer than the interval does not hold back the next one.
            this.timer = new Timer(256);
            this.timer.Elapsed += this.Timer_Elapsed;
            this.timer.AutoReset = true;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public IDevice Device { get; private set; }

        /// <summary>
        /// Gets the modules.
        /// </summary>
        public ObservableCollection<IoCheckerModule> Modules
        {
            get
            {
                return this.modules;
            }

            private set
            {
                this.modules = value;
            }
        }

        /// <summary>
        /// Gets the cpuModule.
        /// </summary>
        public IoCheckerModule CpuModule { get; private set; }

        /// <summary>
        /// Timer to check communication.
        /// </summary>
        /// <param name="sender">Sender reference.</param>
        /// <param name="e">Elapsed event arguments.</param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // check communication
            if (this.omsManager.IsInitialized)
            {
                // if io test started
                if (this.isIoTestStarted)
                {
                    this.UpdateInputs();
                    this.SendRecordRequests();
                    this.ReadLogEntries();
                }
                // The CPU state is read on every tick, also before Start, so the switch position
                // follows the device as soon as StartCpuCheck runs. It comes last, so a stop it
                // triggers happens after this tick's inputs, records and log entries.
                this.ReadCpuState();
            }
        }

        /// <summary>
        /// Reads log entries.
        /// </summary>
        private void ReadLogEntries()
        {
            // A failed read is dropped without logging; only entries flagged ShowInDiagnostics
            // reach the alarm log.
            Velteza.Common.Base.Result<List<OmsLogEntry>> result = this.omsManager.ReadLogEntries(this.logEntryDecoder);

            if (result.IsFailure)
            {
                return;
            }

            foreach (OmsLogEntry logEntry in result.Value)
            {
                if (logEntry.ShowInDiagnostics)
                {
                    this.alarmLogger.LogEntry(logEntry);
                }
            }
        }

        /// <summary>
        /// Sends record read write requests if required.
        /// </summary>
        private void SendRecordRequests()
        {
            foreach (IoCheckerModule module in this.Modules)
            {
                if (module.IsDisabled)
                {
                    continue;
                }

                // Every record is sent again on each tick while the test runs, writes included. A
                // failed read is skipped for this tick, and the write result is not checked.
                foreach (IModuleRecord moduleRecord in module.ResolveModuleViewModel().GetRecords())
                {
                    // process read record
                    if (moduleRecord.Type == ModuleRecordTypeEnum.Read)
                    {
                        Velteza.Common.Base.Result<byte[]> result = this.omsManager.ReadRecord(this.Device.NameOfStation, (uint)moduleRecord.Api, (uint)moduleRecord.SlotNumber, (uint)moduleRecord.SubslotNumber, (ushort)moduleRecord.Index);

                        if (result.IsSuccess)
                        {
                            this.ProcessRecords(module, moduleRecord.Index, result.Value);
                        }
                    }

                    // process write record
                    if (moduleRecord.Type == ModuleRecordTypeEnum.Write)
                    {
                        this.omsManager.WriteRecord(this.Device.NameOfStation, (uint)moduleRecord.Api, (uint)moduleRecord.SlotNumber, (uint)moduleRecord.SubslotNumber, (ushort)moduleRecord.Index, moduleRecord.RecordData);
                    }
                }
            }
        }

        /// <summary>
        /// Processes Records returned by the device.
        /// </summary>
        /// <param name="currentModule">Current module.</param>
        /// <param name="recordIndex">The record index.</param>
        /// <param name="recordData">the record data.</param>
        private void ProcessRecords(IoCheckerModule currentModule, int recordIndex, byte[] recordData)
        {
            // Indexes listed in RecordsForAllModules are handed to every module, disabled ones
            // included; any other record goes only to the module that requested it.
            if (this.ioTestModuleSettings.RecordsForAllModules.Contains((ushort)recordIndex))
            {
                foreach (IoCheckerModule module in this.Modules)
                {
                    module.ResolveModuleViewModel().ProcessRecord(recordIndex, recordData);
                }
            }
            else
            {
                currentModule.ResolveModuleViewModel().ProcessRecord(recordIndex, recordData);
            }
        }

        /// <summary>
        /// Updates the input values.
        /// </summary>
        private void UpdateInputs()
        {
            if (this.Device == null)
            {
                return;
            }

            // Input channels are refreshed once per tick, before any channel is read below, so all
            // items of a tick come from the same refresh.
            this.omsManager.RefreshInputChannels();

            foreach (var module in this.Modules)
            {
                if (module.IsDisabled)
                {
                    continue;
                }

                foreach (var submodule in module.Module.Submodules)
                {
                    foreach (var dataItem in submodule.IoDataInfo.Input)
                    {
                        this.UpdateInput(module, dataItem);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the dataItem.
        /// </summary>
        /// <param name="module">Module to be updated.</param>
        /// <param name="dataItem">DataItem to be updated.</param>
        private void UpdateInput(IoCheckerModule module, DataItem dataItem)
        {
            List<OmsChannel> omsChannels;
            bool isMapped;
            lock (this.channelMapLock)
            {
                isMapped = this.ChannelMap.TryGetValue(dataItem, out omsChannels);
            }

            // Data items without an entry, such as those of disabled or unsupported modules, keep
            // their current value.
            if (isMapped)
            {
                foreach (var omsChannel in omsChannels)
                {
                    if (omsChannel.IsBit)
                    {
                        bool value = this.omsManager.GetDigitalChannel(omsChannel);
                        this.dataItemProcessor.SetBitValue(new DataItemBitValueData(dataItem, (int)omsChannel.ByteOffset, (int)omsChannel.BitOffset, value));
                    }
                    else
                    {
                        var unitValue = this.omsManager.GetChannelValue(omsChannel);
                        this.dataItemProcessor.SetDataItemUnits(new DataItemUnitsData(dataItem, unitValue));

                        // V2_Data items are also handed to the module view model as raw bytes once
                        // the units are set; Value must hold a byte array for this type or the
                        // cast throws.
                        if (dataItem.DataType == Velteza.Gsdml.Domain.ModuleParameterDataType.V2)
                        {
                            module.ResolveModuleViewModel().ProcessIoData((byte[])dataItem.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates ioData using device modules mapped to GUI modules.
        /// </summary>
        private void UpdateIoData()
        {
            // clear the current channel map
            this.ClearChannelMap();

            // The tested device is found by station name, ignoring case, against any of its
            // network parameters; other devices in the session are skipped.
            foreach (OmsDevice omsDevice in this.omsManager.Devices)
            {
                // should be the tested device
                if (!omsDevice.NetworkParameters.Any(p => p.NameOfStation.Equals(this.Device.NameOfStation, StringComparison.InvariantCultureIgnoreCase)))
                {
                    continue;
                }

                foreach (OmsModule omsModule in omsDevice.Modules)
                {
                    // module in the device is mapped to GUi module
                    IoCheckerModule module = Modules.FirstOrDefault(p => p.Module.ModuleIndex == omsModule.SlotNumber);
                    // Only enabled modules of a supported category whose ModuleIndex equals the
                    // device slot number get map entries; others are neither read nor written
                    // during the test.
                    if (module != null && module.Category != IoCheckerModuleCategory.Unsupported && module.Category != IoCheckerModuleCategory.Unknown && !module.IsDisabled)
                    {
                        foreach (OmsSubmodule omsSubmodule in omsModule.Submodules)
                        {
                            // Submodules are paired by subslot number; a device submodule without
                            // a counterpart is ignored.
                            Submodule rda = module.Module.Submodules.FirstOrDefault(p => p.SubslotNumber == omsSubmodule.SubslotNumber);
                            if (rda != null)
                            {
                                // map all GUI input channels in dataItems
                                this.MapChannels(module, omsSubmodule.Channels, rda.IoDataInfo.Input, false);

                                // map all GUI output channels in dataItems
                                this.MapChannels(module, omsSubmodule.Channels, rda.IoDataInfo.Output, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers all callbacks for updating modules.
        /// </summary>
        private void RegisterCallbacks()
        {
            // all users should be subscribed using the weak event pattern 
            // since they should have a life time of the modules and we don't want to 
            // create a leaking memory
            if (this.Device == null)
            {
                return;
            }

            foreach (IModule module in this.Device.Modules)
            {
                foreach (Submodule submodule in module.Submodules)
                {
                    foreach (DataItem dataItem in submodule.IoDataInfo.Output)
                    {
                        System.Windows.WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(dataItem, "PropertyChanged", this.OutputValuePropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Data item changes, update channels accordingly.
        /// </summary>
        /// <param name="sender">Sends notifications.</param>
        /// <param name="e">Changes.</param>
        private void OutputValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataItem dataItem = sender as DataItem;
            if (dataItem != null)
            {
                // update OMS channel output value
                this.UpdateOutput(dataItem);
            }
        }

        /// <summary>
        /// Updates the dataItem.
        /// </summary>
        /// <param name="dataItem">DataItem to update.</param>
        private void UpdateOutput(DataItem dataItem)
        {
            List<OmsChannel> omsChannels;
            if (this.ChannelMap.TryGetValue(dataItem, out omsChannels))
            {
                foreach (var omsChannel in omsChannels)
                {
                    if (omsChannel.IsBit)
                    {
                        bool value = this.dataItemProcessor.GetBitValue(new DataItemBitValueData(dataItem, (int)omsChannel.ByteOffset, (int)omsChannel.BitOffset));
                        this.omsManager.SetDigitalChannel(omsChannel, value);
                    }
                    else
                    {
                        this.omsManager.SetChannelValue(omsChannel, dataItem.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters all callbacks for updating modules.
        /// </summary>
        private void UnregisterCallbacks()
        {
            // all users should be subscribed using the weak event pattern 
            // since they should have a life time of the modules and we don't want to 
            // create a leaking memory
            if (this.Device == null)
            {
                return;
            }

            foreach (IModule module in this.Device.Modules)
            {
                foreach (Submodule submodule in module.Submodules)
                {
                    // reset the inputs for safety
                    foreach (DataItem dataItem in submodule.IoDataInfo.Input)
                    {
                        // DAP data items hold a byte array, so they are reset to zeroed bytes of
                        // the item's length; other items are reset to the number 0.
                        if (module.Category == Velteza.Gsdml.Domain.ModuleCategory.InterfaceModule)
                        {
                            dataItem.Value = new byte[dataItem.Length];
                        }
                        else
                        {
                            dataItem.Value = 0;
                        }
                    }

                    // reset the outputs for safety
                    foreach (DataItem dataItem in submodule.IoDataInfo.Output)
                    {
                        if (module.Category == Velteza.Gsdml.Domain.ModuleCategory.InterfaceModule)
                        {
                            dataItem.Value = new byte[dataItem.Length];
                        }
                        else
                        {
                            dataItem.Value = 0;
                        }

                        // unregister output data item change
                        System.Windows.WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(dataItem, "PropertyChanged", this.OutputValuePropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Maps data items parts to channels.
        /// </summary>
        /// <param name="module">Selected module.</param>
        /// <param name="channels">Oms channels.</param>
        /// <param name="dataItems">Data items.</param>
        /// <param name="isOutput">Specifies if data items are output type.</param>
        private void MapChannels(IoCheckerModule module, IList<OmsChannel> channels, IList<DataItem> dataItems, bool isOutput)
        {
            // byteOffset is the running start of each data item inside the submodule's input or
            // output area, restarting at zero for each call. With items of 2 and 4 bytes, the
            // first item gets channels at byte offsets 0 and 1, the second those at 2 to 5; a
            // channel outside every range is not mapped.
            int byteOffset = 0;
            foreach (DataItem dataItem in dataItems)
            {
                List<byte> dataItemBytes = this.dataItemProcessor.GetDataItemBytes(new DataItemBytesData(dataItem)).ToList();

                // get all channels in dataitem
                // match on type and offset
                var channelList = channels.Where(p => p.IsOutput == isOutput && p.ByteOffset >= byteOffset && p.ByteOffset < byteOffset + dataItemBytes.Count).ToList();

                // The indexer overwrites an existing entry, so a data item met twice keeps only
                // its last channel list. An empty list is stored when no channel falls in the
                // range.
                lock (this.channelMapLock)
                {
                    this.ChannelMap[dataItem] = channelList;
                }

                byteOffset += dataItemBytes.Count;
            }
        }

        /// <summary>
        /// Reads cpu state.
        /// </summary>
        private void ReadCpuState()
        {
            Velteza.Common.Base.Result<int> result = this.omsManager.GetCpuSwitchMode();
            // Without a successful read the CPU module shows OtherState, so it does not keep a
            // stale switch value.
            if (result.IsSuccess && this.CpuModule != null)
            {
                this.CpuModule.CpuSwitchState = result.Value;
            }
            else if (this.CpuModule != null)
            {
                this.CpuModule.CpuSwitchState = (int)CpuSwitchStateEnum.OtherState;
            }

            if (!this.isCommunicationLost && result.IsFailure)
            {
                this.isCommunicationLost = true;
                // Invoke blocks this timer thread until the UI thread has run the shutdown. The
                // flag is raised before the call so other ticks skip this branch. It is lowered
                // only after the stop callback, so each loss is reported once.
                this.dispatcher.Invoke(() =>
                {
                    OmsLogger.Info("CPU communication is not possible.");
                    // communication lost
                    this.Stop();
                    this.Dispose();
                    this.stopIoCheckWhenMemoryCardFails();
                    this.isCommunicationLost = false;
                });
            }

            if (this.isIoTestStarted)
            {
                this.dispatcher.Invoke(() =>
                {
                    // Only a successful read whose value is not Run stops the test here; a failed
                    // read is handled by the communication-lost branch above.
                    if (result.IsSuccess && result.Value != (int)CpuSwitchStateEnum.Run)
                    {
                        OmsLogger.Info("CPU switch not in run mode during IO test.");
                        this.Stop();
                        this.stopIoCheckWhenSwitchInStop();
                    }
                });
            }
        }

        /// <summary>
        /// Starts communication.
        /// </summary>
        /// <param name="device">Device using for communication.</param>
        /// <param name="modules">Modules using for communication.</param>
        public void StartCpuCheck(IDevice device, ObservableCollection<IoCheckerModule> modules)
        {
            OmsLogger.Info("Starts CPU switch check");
            this.Device = device;
            this.Modules = modules;

            // The module with index 1 is taken as the CPU module; if none exists, CpuModule is
            // null and switch state updates are skipped.
            this.CpuModule = this.Modules.FirstOrDefault(p => p.Module.ModuleIndex == 1);
            // Until Start sets isIoTestStarted, each tick reads only the CPU state.
            this.timer?.Start();
        }

        /// <summary>
        /// Starts io test.
        /// </summary>
        public void Start()
        {
            OmsLogger.Info("Starts CPU state checking.");
            this.alarmLogger?.Clear();
            // The alarm log is cleared so it holds only alarms from this test.

            // The channel map is built before the output handlers are registered, so an output
            // change can find its channels.
            this.UpdateIoData();
            this.RegisterCallbacks();
            this.isIoTestStarted = true;
        }

        /// <summary>
        /// Stops io test.
        /// </summary>
        public void Stop()
        {
            OmsLogger.Info("Stops CPU state checking.");
            this.isIoTestStarted = false;

            // stop the CPU
            this.omsManager.StopCpu();
            // Callbacks are removed before the map is cleared. UnregisterCallbacks resets each
            // output before removing its handler, so if that assignment raises PropertyChanged,
            // the zero value is still pushed to the mapped channels.
            this.UnregisterCallbacks();
            this.ClearChannelMap();
        }

        /// <summary>
        /// Stops all communication.
        /// </summary>
        public void StopTimers()
        {
            OmsLogger.Info("Stops all communication.");
            // Only the timer stops; the session, callbacks and channel map stay as they are.
            this.timer?.Stop();
        }

        /// <summary>
        /// Dispose processor.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose processor.
        /// </summary>
        /// <param name="disposing">Indicates whether the object is disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OmsLogger.Info("Dispose CPU state checking.");
                this.timer?.Stop();
                // On the communication-lost path this runs on the UI thread inside the timer
                // callback's Invoke.
                this.omsManager.DisposeSession();
                this.isIoTestStarted = false;
            }
        }

        /// <summary>
        /// Clears channel map.
        /// </summary>
        private void ClearChannelMap()
        {
            // The map is created lazily, so it stays null until the first Start or Stop.
            lock (this.channelMapLock)
            {
                if (this.ChannelMap == null)
                {
                    this.ChannelMap = new Dictionary<DataItem, List<OmsChannel>>();
                }

                this.ChannelMap.Clear();
            }
        }
    }
}
