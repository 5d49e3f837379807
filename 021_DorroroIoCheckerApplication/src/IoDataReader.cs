/*
 * Polls PROFINET-style I/O data and records on a timer and decodes the answers into the module
 * model. On each tick, UpdateIoData builds one UpdateData batch and hands it to the wrapper. The
 * batch holds a read request for each input submodule of each enabled module, the read and write
 * records that each module's view model reports, and any requests queued by other code. The
 * wrapper delivers results through the two callbacks registered in the constructor. ProcessIoData
 * decodes input bytes into each submodule's data items, and ProcessRecord sends record data to the
 * module view models. Nothing is polled until Start is called, and Dispose stops the polling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Events;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using ModulesInterop;
using System.Threading.Tasks;
using System.Timers;
using Dorroro.Gsdml;
using Dorroro.IoCheckerWrapper;
using Dorroro.IoCheckerWrapper.Shared;

namespace Dorroro.IoCheckerApplication
{
    public class IoDataReader : IDisposable
    {
        private const byte DataOk = 0x80;
        private readonly Timer timer;
        /// <summary>
        /// The callback delegates are held in fields for the life of the reader, so the registered
        /// objects stay referenced after the constructor returns.
        /// </summary>
        private readonly ReadIODataDelegate readIoDataDelegate;
        private readonly IIoCheckerStateManager stateManager;
        /// <summary>
        /// Running position and size of the current data item inside one ProcessIoData call; they
        /// are reset at the start of every call.
        /// </summary>
        private int byteOffset;
        private int dataLength;
        private readonly ReadRecordDelegate readRecordDelegate;
        private readonly IEventAggregator eventAggregator;
        private readonly IIoTestModuleSettings ioTestModuleSettings;
        private ConcurrentQueue<Func<Task>> updateDataBuffer;

        public IoDataReader(IIoCheckerStateManager stateManager, IoCheckerWrapper.IoCheckerWrapper wrapper, double updateTime, IEventAggregator eventAggregator, IIoTestModuleSettings ioTestModuleSettings)
        {
            this.readIoDataDelegate = this.ProcessIoData;
            this.readRecordDelegate = this.ProcessRecord;
            this.ioTestModuleSettings = ioTestModuleSettings;
            this.eventAggregator = eventAggregator;
            this.stateManager = stateManager;
            this.ReadIoInfoQueue = new ConcurrentQueue<ReadIoInfo>();
            this.RecordInfoQueue = new ConcurrentQueue<RecordInfo>();
            // updateTime is the interval in milliseconds of a System.Timers.Timer. Its Elapsed
            // handler runs on a thread-pool thread and repeats, because AutoReset defaults to
            // true.
            this.timer = new Timer(updateTime);
            this.timer.Elapsed += this.UpdateIoData;
            this.Wrapper = wrapper;
            // Both callbacks are registered before any polling can start, because only Start
            // enables the timer.
            this.Wrapper.WrapRegisterReadRecordCallback(this.readRecordDelegate);
            this.Wrapper.WrapRegisterReadIODataCallback(this.readIoDataDelegate);
            this.Modules = new ObservableCollection<IoCheckerModule>();
        }

        /// <summary>
        /// Callers can enqueue extra requests here from any thread; the next tick drains them into
        /// its batch.
        /// </summary>
        public ConcurrentQueue<ReadIoInfo> ReadIoInfoQueue { get; }
        public ConcurrentQueue<RecordInfo> RecordInfoQueue { get; }
        public IoCheckerWrapper.IoCheckerWrapper Wrapper { get; set; }
        public IoCheckerModule CurrentModule { get; set; }
        public Submodule CurrentSubmodule { get; set; }
        public ObservableCollection<IoCheckerModule> Modules { get; set; }

        public void Start()
        {
            this.timer.Enabled = true;
        }


        /// <summary>
        /// Builds a fresh request batch on every tick, so nothing from an earlier tick is sent
        /// again unless it is produced again.
        /// </summary>
        private void UpdateIoData(object sender, ElapsedEventArgs e)
        {
            var updateData = new UpdateData
            {
                ReadIoInfos = new List<ReadIoInfo>(),
                RecordInfos = new List<RecordInfo>()
            };

            foreach (var ioCheckerModule in this.Modules)
            {
                // A disabled module contributes neither I/O reads nor records.
                if (ioCheckerModule.IsDisabled)
                    continue;

                foreach (var submodule in ioCheckerModule.Module.Submodules)
                {
                    // Only submodules that declare input data items are polled; output-only
                    // submodules are skipped.
                    if (submodule.IoDataInfo.Input.Count <= 0)
                        continue;

                    // These are left pointing at the last polled module and submodule.
                    this.CurrentModule = ioCheckerModule;
                    this.CurrentSubmodule = submodule;
                    updateData.ReadIoInfos.Add(new ReadIoInfo
                    {
                        ApiNr = (int)ioCheckerModule.Module.Api,
                        ModuleNr = ioCheckerModule.Module.ModuleIndex,
                        SubslotNr = submodule.SubslotNumber
                    });
                }

                // Read records are sent with their expected length and Write records with their
                // data; records of any other type are left out.
                foreach (var moduleRecord in ioCheckerModule.ResolveModuleViewModel().GetRecords())
                {
                    if (moduleRecord.Type == ModuleRecordTypeEnum.Read)            
                        updateData.RecordInfos.Add(new RecordInfo
                        {
                            Type = (int)ModuleRecordTypeEnum.Read,                          
                            ApiNr = moduleRecord.Api,
                            ModuleNr = moduleRecord.SlotNumber,
                            SubslotNr = moduleRecord.SubslotNumber,
                            RecordIndex = moduleRecord.Index,                           
                            RecordLenght = moduleRecord.RecordLength
                        });
                    
                    if (moduleRecord.Type == ModuleRecordTypeEnum.Write)
                        updateData.RecordInfos.Add(new RecordInfo
                        {
                            Type = (int)ModuleRecordTypeEnum.Write,                           
                            ApiNr = moduleRecord.Api,
                            ModuleNr = moduleRecord.SlotNumber,
                            SubslotNr = moduleRecord.SubslotNumber,
                            RecordIndex = moduleRecord.Index,                      
                            RecordData = moduleRecord.RecordData
                        });
                }
            }

            // Queued requests are added after the module-derived ones and are sent only once,
            // because the dequeue removes them.
            while (ReadIoInfoQueue.TryDequeue(out var readIoInfo))
                updateData.ReadIoInfos.Add(readIoInfo);

            while (RecordInfoQueue.TryDequeue(out var recordInfo))
                updateData.RecordInfos.Add(recordInfo);

            // When nothing is enabled and both queues are empty, the wrapper is not called at all.
            if (updateData.ReadIoInfos.Any() || updateData.RecordInfos.Any())
                this.Wrapper.WrapUpdateData(updateData);
        }



        /// <summary>
        /// Finds the module whose ModuleIndex equals moduleNr and its submodule with that subslot,
        /// then walks the submodule's input items in order. Each item takes the bytes directly
        /// after the previous item.
        /// </summary>
        private void ProcessIoData(int moduleNr, int submoduleNr, byte[] receivedData, int ioxs)
        {            
            // These fields carry state between loop passes, so they must be zeroed before a new
            // buffer is read.
            byteOffset = 0;
            dataLength = 0;
            var ioCheckerModule = this.Modules.FirstOrDefault(x => x.Module.ModuleIndex.Equals(moduleNr));
            var submodule = ioCheckerModule?.Module.Submodules.FirstOrDefault(x => x.SubslotNumber.Equals(submoduleNr));
            // Data for a module or subslot that is not in Modules is dropped silently.
            if (submodule is null)
                return;

            foreach (var dataItem in submodule.IoDataInfo.Input)
            {
                // The offset grows by the previous item's length. If the lengths are 2 and then 4,
                // the first item reads bytes 0–1 and the second reads bytes 2–5.
                byteOffset += dataLength;
                dataLength = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, true);
                // An item that runs past the received buffer keeps its old values. Its length is
                // still added to the offset on the next pass, so later items keep their positions.
                if (byteOffset + dataLength > receivedData.Length)
                    continue;

                var bytes = receivedData.ReadBytes(byteOffset, dataLength);
                // BitConverter reads in the machine's byte order, so multi-byte values are decoded
                // from the reversed copy rather than from the raw bytes.
                var reversedData = bytes.GetReversed();

                object value;
                switch (dataItem.DataType)
                {
                    case ModuleParameterDataType.Bool:
                    case ModuleParameterDataType.Byte:
                        // Single-byte types are read directly from the buffer at the current
                        // offset; reversal makes no difference for one byte.
                        value = receivedData[byteOffset];
                        break;
                    case ModuleParameterDataType.UInt16:
                        value = BitConverter.ToUInt16(reversedData, 0);
                        break;
                    case ModuleParameterDataType.Int16:
                        value = BitConverter.ToInt16(reversedData, 0);
                        break;
                    case ModuleParameterDataType.UInt32:
                        value = BitConverter.ToUInt32(reversedData, 0);
                        break;
                    // Time values are decoded exactly like UInt32.
                    case ModuleParameterDataType.Time:               
                        value = BitConverter.ToUInt32(reversedData, 0);                      
                        break;
                    case ModuleParameterDataType.TimeDifference:
                        // Three high-order zero bytes are added before conversion, so a five-byte
                        // value fills the eight bytes ToUInt64 reads.
                        var reversedData2 = new List<byte>(reversedData);
                        reversedData2.AddRange(new byte[] { 0x00, 0x00, 0x00 });
                        value = BitConverter.ToUInt64(reversedData2.ToArray(), 0); 
                        break;
                    case ModuleParameterDataType.Int32:
                        value = BitConverter.ToInt32(reversedData, 0);
                        break;
                    case ModuleParameterDataType.UInt64:
                        value = BitConverter.ToUInt64(reversedData, 0);
                        break;
                    case ModuleParameterDataType.Int64:
                        value = BitConverter.ToInt64(reversedData, 0);
                        break;
                    case ModuleParameterDataType.Float:
                        value = BitConverter.ToSingle(reversedData, 0);
                        break;
                    case ModuleParameterDataType.Double:
                        value = BitConverter.ToDouble(reversedData, 0);
                        break;
                    case ModuleParameterDataType.OctetString:
                        // The length is worked out again with the final argument false, and the
                        // bytes are read again with it. The next item's offset then grows by this
                        // second length, not by the one checked against the buffer size above.
                        dataLength = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, false);
                        bytes = receivedData.ReadBytes(byteOffset, dataLength);                     
                        reversedData = bytes.GetReversed();
                        var reversedBytes = reversedData.ToArray();
                        value = reversedBytes;
                        // The module view model also gets the reversed octet bytes directly, in
                        // addition to their being stored on the data item.
                        ioCheckerModule.ResolveModuleViewModel().ProcessIoData(reversedBytes);
                        break;
                    default:
                        // The exception leaves the loop, so items after an unknown type are not
                        // updated, and it reaches whoever invoked the callback.
                        throw new ArgumentException($"Unknown data type ({dataItem.DataType})");
                }

                // Each decoded item keeps its raw bytes, its reversed bytes and its decoded value.
                dataItem.OriginalData = bytes;
                dataItem.ReversedData = reversedData;
                dataItem.Value = value;
            }
        }


        /// <summary>
        /// A record index listed in RecordsForAllModules goes to every module, disabled ones
        /// included. Any other record goes only to the module whose ModuleIndex equals moduleNr,
        /// and is dropped when no module matches.
        /// </summary>
        private void ProcessRecord(int moduleNr, int recordIndex, byte[] recordData)
        {
            // The cast keeps only the low 16 bits, so an index of 65541 is looked up as 5.
            if (this.ioTestModuleSettings.RecordsForAllModules.Contains((ushort)recordIndex))
            {
                foreach (var ioCheckerModule in this.Modules)
                    ioCheckerModule.ResolveModuleViewModel().ProcessRecord(recordIndex, recordData);
                return;
            }

            var module = this.Modules.FirstOrDefault(p => p.Module.ModuleIndex == moduleNr);
            module?.ResolveModuleViewModel().ProcessRecord(recordIndex, recordData);
        }

     
        /// <summary>
        /// Stops polling by disabling the timer; a tick that is already running can still finish.
        /// </summary>
        public void Dispose()
        {
            this.timer.Enabled = false;
        }  
    }
}
