/*
 * Connects the I/O checker wrapper to the module models: it starts and stops a check run, turns
 * changes to output values into queued byte writes, and turns alarm, AR, error and diff-block
 * callbacks into logged alarms, module state changes and published error events. Start rebuilds
 * the per-output property-change handlers, writes the settings file, initialises the wrapper and
 * starts the 8 ms write timer and the data reader. Each output value change re-encodes every
 * submodule of the owning module, queues the bytes, and the timer drains the queue into one
 * wrapper write. The isStarted flag, shared by the callbacks, decides whether AR and lock
 * callbacks still take effect once a stop or lock has happened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using ModulesInterop;
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Domain;
using Dorroro.Domain.Enums;
using Dorroro.Domain.Interfaces;
using Dorroro.EventLogging;
using Dorroro.EventLogging.Events;
using Dorroro.Gsdml;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.Gui.Common.Services.Events;
using Dorroro.IoCheckerApplication.Properties;
using Dorroro.IoCheckerWrapper;
using Dorroro.IoCheckerWrapper.Shared;
using Prism.Events;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication
{
    public class IoCheckerDataProcessor : IDisposable
    {
        /// <summary>
        /// Alarm type codes compared with AlarmInfo.AlarmType in ProcessAlarm; the two diagnosis
        /// codes only trigger a diagnostic buffer read, while pull and plug disable and re-enable
        /// the affected module.
        /// </summary>
        private const uint DiagnosisAlarmType = 1;

        private const uint DiagnosisDisappearsAlarmType = 12;

        private const uint PullAlarmType = 3;

        private const uint PlugAlarmType = 4;

        private IoCheckerWrapper.IoCheckerWrapper wrapper;

        private AlarmDelegate alarmDelegate;

        private ArDelegate arDelegate;

        private InfoDelegate infoDelegate;

        private ErrorDelegate errorDelegate;

        private InitDelegate initDelegate;

        private DiffBlockInfoDelegate diffBlockDelegate;

        /// <summary>
        /// Maps each output DataItem to the module that owns it; filled by RegisterCallbacks,
        /// emptied by UnregisterCallbacks, and SetOutputValues ignores any item that is not in it.
        /// </summary>
        private readonly Dictionary<DataItem, IModule> dataItems = new Dictionary<DataItem, IModule>();

        private ObservableCollection<IoCheckerModule> modules;

        private DorroroMessageBoxResult setOutputs = new DorroroMessageBoxResult(MessageBoxResult.No, true);

        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Mirrors the last AR state from ProcessAr; parametrization faults in diff blocks only
        /// mark a module while this is true.
        /// </summary>
        private bool runningIOCheck;

        /// <summary>
        /// Set on the first diff block with a non-zero diagnosis and reset by Start, so that block
        /// triggers a diagnostic buffer read only once per run.
        /// </summary>
        private bool diagnosisAvailable;

        /// <summary>
        /// True from Start until StopForceMode or a locked diff block; ProcessAr does nothing while
        /// it is false, and the lock message is published at most once per run.
        /// </summary>
        private bool isStarted;

        private readonly ICommunicationManager communicationManager;
        private readonly IEventAggregator eventAggregator;
        private readonly ModulesInterop.IIoTestModuleSettings ioTestModuleSettings;

        private System.Timers.Timer writeDataUpdateTime;

        /// <summary>
        /// Output writes waiting for the timer; a new queue is created in each Start before the
        /// timer is started, so UpdateWriteData never reads it while it is null.
        /// </summary>
        private ConcurrentQueue<WriteIoInfo> writeIoInfos;


        public IoCheckerDataProcessor(IEventAggregator eventAggregator, ICommunicationManager communicationManager, IIoCheckerStateManager stateManager, IEventLogger eventLogger, IAlarmLogger alarmLogger,
            ModulesInterop.IIoTestModuleSettings ioTestModuleSettings)
        {
            // Captures the dispatcher of the constructing thread, so the instance must be built on
            // the thread whose dispatcher alarm, error and lock handling should run on.
            dispatcher = Dispatcher.CurrentDispatcher;
            StateManager = stateManager;
            AlarmLogger = alarmLogger;
            EventLogger = eventLogger;
            wrapper = new IoCheckerWrapper.IoCheckerWrapper(stateManager);
            ArDecoder = new ArDecoder();

            this.communicationManager = communicationManager;
            this.eventAggregator = eventAggregator;
            this.ioTestModuleSettings = ioTestModuleSettings;
            // The write queue is drained every 8 ms; Elapsed runs on a thread-pool thread, not on
            // the captured dispatcher.
            writeDataUpdateTime = new System.Timers.Timer(8);
            writeDataUpdateTime.Elapsed += UpdateWriteData;

            IODataReader = new IoDataReader(stateManager, wrapper, 253.0, eventAggregator, ioTestModuleSettings);
        }

        public IDevice Device { get; set; }

        public ObservableCollection<IoCheckerModule> Modules
        {
            get => modules;
            // Also hands the same collection to the data reader, so both work on one set of
            // modules.
            set
            {
                modules = value;
                IODataReader.Modules = modules;
            }
        }

        public IAlarmLogger AlarmLogger { get; set; }

        public IEventLogger EventLogger { get; set; }

        public IIoCheckerStateManager StateManager { get; set; }

        public ArDecoder ArDecoder { get; set; }

        public IoDataReader IODataReader { get; set; }

        /// <summary>
        /// Each delegate is kept in a field so it stays referenced for the lifetime of this
        /// instance while the wrapper holds it as a callback.
        /// </summary>
        public void RegisterCallbacks(InitDelegate init)
        {
            initDelegate = init;
            arDelegate = ProcessAr;
            alarmDelegate = ProcessAlarm;
            infoDelegate = ShowMessage;
            errorDelegate = ShowErrorMessage;
            diffBlockDelegate = ProcessDiffBlockInfo;

            wrapper.WrapRegisterAlarmCallback(alarmDelegate);
            wrapper.WrapRegisterArCallback(arDelegate);
            wrapper.WrapRegisterInfoCallback(infoDelegate);
            wrapper.WrapRegisterErrorCallback(errorDelegate);
            wrapper.WrapRegisterInitCallback(initDelegate);
            wrapper.WrapRegisterDiffBlockInfoCallback(diffBlockDelegate);
        }

        /// <summary>
        /// Modules and Device must be set first, because RegisterCallbacks iterates Modules without
        /// a null check and the settings file is built from both.
        /// </summary>
        public void Start(IIoCheckerProcessingData ioCheckerProcessingData)
        {
            diagnosisAvailable = false;
            isStarted = true;
            // Unregistering before registering removes handlers and map entries left from a
            // previous run, so a data item never gets two handlers; it also zeroes all inputs and
            // outputs.
            UnregisterCallbacks();
            RegisterCallbacks();
            AlarmLogger.AlarmLogEntries.Clear();
            var setIoCheckSetting = new IoCheckerSettings(Device, Modules, ioCheckerProcessingData, eventAggregator);
            setIoCheckSetting.WriteToIni();
            LogIoCheckEvent("is starting");
            wrapper.WrapIOCheckerInit(setIoCheckSetting.FilePath, setIoCheckSetting.DeviceName, ioCheckerProcessingData);
            writeIoInfos = new ConcurrentQueue<WriteIoInfo>();
            writeDataUpdateTime.Start();
            IODataReader.Start();
        }

        /// <summary>
        /// Runs the blocking stop (two 300 ms sleeps) off the calling thread; callers such as
        /// Dispose return before the stop has finished.
        /// </summary>
        public async void Stop()
        {
            await Task.Run(() =>
            {
                StopForceMode();
            }).ConfigureAwait(true);
        }

        private void StopForceMode()
        {
            if (wrapper != null)
            {
                // Cleared first so AR and lock callbacks that arrive during shutdown are ignored.
                isStarted = false;
                UnregisterCallbacks();
                // The write timer keeps running during this pause, so outputs queued by the
                // zeroing in UnregisterCallbacks can still be sent before the timer is stopped.
                Thread.Sleep(300);
                LogIoCheckEvent("is stopping");
                writeDataUpdateTime.Stop();
                IODataReader.Dispose();
                wrapper.WrapIOCheckerStop();
                Thread.Sleep(300);
            }
        }

        public void Clear()
        {
            if (Modules != null)
            {
                foreach (var module in Modules)
                {
                    // Detaches each module from its view model before the collection is emptied.
                    module.ResolveModuleViewModel().Module = null;
                }

                Modules.Clear();
            }

            AlarmLogger?.AlarmLogEntries.Clear();
            IODataReader?.Modules.Clear();
        }

        public void Dispose()
        {
            if (wrapper != null)
            {
                Stop();
            }
        }


        /// <summary>
        /// Encodes one data item using BitConverter byte order, which is little-endian on
        /// little-endian machines; SetOutputValues then reverses each result. Example:
        /// UnsignedInteger16 0x1234 gives [0x34, 0x12] here and is queued as [0x12, 0x34].
        /// </summary>
        public byte[] GetBytes(DataItem dataItem)
        {
            byte[] bytes = null;
            switch (dataItem.DataType)
            {
                case ModuleParameterDataType.Byte:
                case ModuleParameterDataType.OctetString:
                    // A value that is already a byte array is used as is; any other value is
                    // converted to a single byte.
                    if (dataItem.Value is byte[] values)
                    {
                        bytes = values;
                    }
                    else
                    {
                        bytes = new[] {Convert.ToByte(dataItem.Value)};
                    }

                    break;
                case ModuleParameterDataType.UnsignedInteger16:
                    bytes = BitConverter.GetBytes(Convert.ToUInt16(dataItem.Value));
                    break;
                case ModuleParameterDataType.SignedInteger16:
                    bytes = BitConverter.GetBytes(Convert.ToInt16(dataItem.Value));
                    break;
                case ModuleParameterDataType.UnsignedInteger32:
                case ModuleParameterDataType.AsciiString:
                    bytes = BitConverter.GetBytes(Convert.ToUInt32(dataItem.Value));
                    break;
                case ModuleParameterDataType.SignedInteger32:
                    bytes = BitConverter.GetBytes(Convert.ToInt32(dataItem.Value));
                    break;
                case ModuleParameterDataType.UnsignedInteger40:
                    // Keeps the five low-order bytes of the 64-bit value: 0x0102030405 becomes
                    // [05, 04, 03, 02, 01], sent as [01, 02, 03, 04, 05] after reversal.
                    bytes = BitConverter.GetBytes(Convert.ToUInt64(dataItem.Value)).Take(5).ToArray();
                    break;
                case ModuleParameterDataType.UnsignedInteger64:
                    bytes = BitConverter.GetBytes(Convert.ToUInt64(dataItem.Value));
                    break;
                case ModuleParameterDataType.SignedInteger64:
                    bytes = BitConverter.GetBytes(Convert.ToInt64(dataItem.Value));
                    break;
                case ModuleParameterDataType.Real32:
                    bytes = BitConverter.GetBytes(Convert.ToSingle(dataItem.Value));
                    break;
                case ModuleParameterDataType.Real64:
                    bytes = BitConverter.GetBytes(Convert.ToDouble(dataItem.Value));
                    break;
                case ModuleParameterDataType.Time:
                    // A Time item that holds no byte array is sent as one zero byte.
                    bytes = dataItem.Value is byte[] data ? data : new byte[1];
                    break;
                default:
                    // Unlisted types throw here, which aborts SetOutputValues for the whole
                    // module.
                    throw new ArgumentException("Unknown data type (" + dataItem.DataType + ")");
            }

            return bytes;
        }

        public void ProcessAlarm(AlarmInfo alarm)
        {
            // Queued asynchronously onto the captured dispatcher, so logging and module changes
            // happen there and not on the callback thread.
            dispatcher.BeginInvoke((Action) (() =>
            {
                if (alarm.AlarmType == DiagnosisAlarmType ||
                    alarm.AlarmType == DiagnosisDisappearsAlarmType)
                {
                    // Diagnosis alarms are not put into the alarm log; they only request a fresh
                    // diagnostic buffer from the device.
                    communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
                    return;
                }

                var loggedAlarm = AlarmLogger.LogAlarm(alarm);
                if (loggedAlarm.Alarm.AlarmType == PullAlarmType)
                {
                    var affectedIoCheckerModule =
                        Modules.FirstOrDefault(p => p.Module.ModuleIndex == loggedAlarm.SlotNumber);
                    if (affectedIoCheckerModule != null)
                    {
                        // Outputs of a pulled module are zeroed before it is disabled; while
                        // handlers are registered, a Value change queues the zeroed data for
                        // writing.
                        ResetOutputs(affectedIoCheckerModule.Module);
                        affectedIoCheckerModule.IsDisabled = true;
                    }
                }

                if (loggedAlarm.Alarm.AlarmType == PlugAlarmType)
                {
                    var affectedIoCheckerModule =
                        Modules.FirstOrDefault(p => p.Module.ModuleIndex == loggedAlarm.SlotNumber);
                    if (affectedIoCheckerModule != null)
                    {
                        affectedIoCheckerModule.IsDisabled = false;
                    }
                }
            }));
        }

        /// <summary>
        /// Category A modules get a zero-filled byte array of each item's length, other modules get
        /// the integer 0, the same rule UnregisterCallbacks applies.
        /// </summary>
        public void ResetOutputs(IModule module)
        {
            foreach (var submodule in module.Submodules)
            {
                foreach (var dataItem in submodule.IoDataInfo.Output)
                {
                    if (module.Category == ModuleCategory.A)
                    {
                        dataItem.Value = new byte[dataItem.Length];
                    }
                    else
                    {
                        dataItem.Value = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the callback thread, not through the dispatcher, and is ignored once isStarted
        /// is false.
        /// </summary>
        public void ProcessAr(ArInfo arInfo)
        {
            if (isStarted)
            {
                var arDescription = ArDecoder.GetDescription(arInfo);
                var dataStatus = ArDecoder.GetDataStatus(arInfo);
                var previoslyEstablished = StateManager.IsAREstablished;
                StateManager.IsAREstablished = ArDecoder.IsArEstablished(arInfo);
                runningIOCheck = StateManager.IsAREstablished;
                var arEvent = new ArEvent(Device, arDescription);
                if (!dataStatus)
                {
                    communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
                }

                // Every AR callback reporting a non-established AR while started publishes another
                // error event.
                if (!StateManager.IsAREstablished && isStarted)
                {
                    DorroroLogger.Error("AR could not be established, arDescription: " + arDescription);
                    var message = Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestError;
                    var eventArgs = new IoCheckEventArgs(Device, message,
                        Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_ApplicationRelationFailedMsg,
                        EventSeverity.Error,
                        IoTestMessageType.ControllCommunicationComponentFailed, arInfo);
                    eventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArgs);
                }
            }
        }

        public void ShowMessage([MarshalAs(UnmanagedType.LPStr)] string message)
        {
        }

        public void ShowErrorMessage(PCIOXServerExitCodes exitCode)
        {
            // Invoke blocks the callback thread until the dispatcher has run this.
            dispatcher.Invoke(new Action(() =>
            {
                // In API mode no event is published, but the AR is still marked as not
                // established.
                if (!StateManager.IsApi)
                {
                    var message = Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestError;
                    var eventArgs = new IoCheckEventArgs(Device, message,
                        EventSeverity.Error, exitCode, new ArInfo());
                    eventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArgs);
                }

                StateManager.IsAREstablished = false;
            }));
        }

        private void LogIoCheckEvent(string action)
        {
        }

        private void ProcessDiffBlockInfo(DiffBlockInfo diffBlockInfo)
        {
            // Diff blocks for a slot without a matching module are ignored entirely.
            var affectedModule = Modules.FirstOrDefault(p => p.Module.ModuleIndex == diffBlockInfo.SlotNumber);
            if (affectedModule != null)
            {
                if (!diagnosisAvailable && diffBlockInfo.Diagnosis != 0)
                {
                    diagnosisAvailable = true;
                    communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), Device);
                }

                if (diffBlockInfo.Locked != 0 && isStarted)
                {
                    // Cleared here on the callback thread before the dispatcher work is queued, so
                    // a second locked block arriving meanwhile does not publish a second message.
                    isStarted = false;
                    dispatcher.BeginInvoke((Action) (() =>
                    {
                        StateManager.IsAREstablished = false;
                        var title = Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestFailedTitle;
                        var message = Resources.Msg_IoCheckerApplication_IoCheckerDataProcessor_IoTestFailedMessage;
                        var eventArgs = new IoCheckEventArgs(Device, title, message, EventSeverity.Error,
                            IoTestMessageType.Locked);
                        eventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArgs);
                    }));
                }

                if (runningIOCheck && diffBlockInfo.ParametrizationFault != 0)
                {
                    affectedModule.OperationState = ModuleState.HasConfigFault;
                }
            }
        }

        /// <summary>
        /// Registers a weak handler on every output item, so the items do not keep this instance
        /// alive, and records the owning module for SetOutputValues.
        /// </summary>
        private void RegisterCallbacks()
        {
            foreach (var ioCheckerModule in Modules)
            {
                foreach (var submodule in ioCheckerModule.Module.Submodules)
                {
                    foreach (var dataItem in submodule.IoDataInfo.Output)
                    {
                        dataItems[dataItem] = ioCheckerModule.Module;
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(dataItem,
                            "PropertyChanged", OutputValue_PropertyChanged);
                    }
                }
            }
        }

        private void UnregisterCallbacks()
        {
            if (Modules != null)
            {
                foreach (var ioCheckerModule in Modules)
                {
                    foreach (var submodule in ioCheckerModule.Module.Submodules)
                    {
                        // Inputs are zeroed too, with the same category rule as outputs, so a
                        // stopped or restarted check shows no stale values.
                        foreach (var dataItem in submodule.IoDataInfo.Input)
                        {
                            if (ioCheckerModule.Module.Category == ModuleCategory.A)
                            {
                                dataItem.Value = new byte[dataItem.Length];
                            }
                            else
                            {
                                dataItem.Value = 0;
                            }
                        }

                        foreach (var dataItem in submodule.IoDataInfo.Output)
                        {
                            if (ioCheckerModule.Module.Category == ModuleCategory.A)
                            {
                                dataItem.Value = new byte[dataItem.Length];
                            }
                            else
                            {
                                dataItem.Value = 0;
                            }

                            // The handler is removed only after zeroing, so the zeroed outputs can
                            // still be queued through SetOutputValues.
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(dataItem,
                                "PropertyChanged", OutputValue_PropertyChanged);
                        }
                    }
                }

                dataItems.Clear();
            }
        }

        private void OutputValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value cause a write; other property notifications are ignored.
            if (e.PropertyName == "Value")
            {
                var dataItem = sender as DataItem;
                if (dataItem != null)
                {
                    SetOutputValues(dataItem);
                }
            }
        }

        /// <summary>
        /// A change to any output item re-sends every submodule of its module, one WriteIoInfo per
        /// submodule whose outputs produce at least one byte. Items are encoded in Output order and
        /// each item's bytes are appended in reverse, so a byte-array value is also sent reversed.
        /// </summary>
        private void SetOutputValues(DataItem dataItem)
        {
            if (wrapper != null && dataItems.TryGetValue(dataItem, out var module))
            {
                var dataList = new List<byte>();
                foreach (var submodule in module.Submodules)
                {
                    dataList.Clear();
                    foreach (var dataItemPerLayer in submodule.IoDataInfo.Output)
                    {
                        var bytes = GetBytes(dataItemPerLayer);
                        for (var i = bytes.Length - 1; i >= 0; i--)
                        {
                            dataList.Add(bytes[i]);
                        }
                    }

                    if (dataList.Count > 0)
                    {
                        writeIoInfos.Enqueue(new WriteIoInfo()
                        {
                            ApiNr = (int) module.Api, ModuleNr = module.ModuleIndex,
                            SubslotNr = submodule.SubslotNumber, Data = dataList.ToArray()
                        });
                    }
                }
            }
        }

        private void UpdateWriteData(object sender, ElapsedEventArgs e)
        {
            // Drains the queue until a dequeue fails; after a failed TryDequeue the out value is
            // null, which ends the loop, so everything queued at that moment goes to the wrapper
            // in one call.
            if (writeIoInfos.Any())
            {
                List<WriteIoInfo> writeIoInfoList = new List<WriteIoInfo>();
                WriteIoInfo writeIoInfo = null;

                do
                {
                    if (!writeIoInfos.TryDequeue(out writeIoInfo))
                    {
                        continue;
                    }

                    if (writeIoInfo != null)
                    {
                        writeIoInfoList.Add(writeIoInfo);
                    }
                } while (writeIoInfo != null);

                wrapper.WrapWriteIOData(writeIoInfoList);
            }
        }


        /// <summary>
        /// Only forwards the records to the data reader's queue; a null list throws here.
        /// </summary>
        public void UpdateIoRecordData(List<RecordInfo> listOfRecordInfos)
        {
            listOfRecordInfos.ForEach(x => IODataReader.RecordInfoQueue.Enqueue(x));
        }
    }
}
