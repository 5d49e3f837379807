/*
 * Bundles the target device, record address (API, slot, subslot, index), trace and callback
 * settings, connection options and frame counters for one record read or write. Three constructors
 * set the operation: one for reads with a data length, one for writes with a payload, and one for
 * a caller-chosen operation with no record address. That last one starts with IsFinished and
 * WaitForFack set.
 */
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    /// <summary>
    /// All information that is needed to call WriteRecord
    /// </summary>
    public class RecordParameters : IScannerRecordParameters
    {
        #region Properties

        public IScannerDevice Device { get; set; }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        public bool Trace { get; set; }

        public string TracePath { get; set; }

        public FrameCallback FrameCallback { get; set; }

        public RecordOperation Operation { get; set; }

        public byte[] RecordData { get; set; }

        public int DataLength { get; set; }

        public bool KeepConnection { get; set; }

        public bool KeepTrace { get; set; }

        public bool WaitForFack { get; set; }

        public bool UseSupervisorAr { get; set; }

        public bool UseAdvancedStartupMode { get; set; }

        /// <summary>
        /// Derived rather than stored: an IP or MAC address is used only when its string is
        /// non-empty, so null and empty both mean not set.
        /// </summary>
        public bool UseIpAddress => !string.IsNullOrEmpty(IpAddress);

        public bool UseMacAddress => !string.IsNullOrEmpty(MacAddress);

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        /// <summary>
        /// ArUuid that has to be set in the outgoing IoCr frames
        /// </summary>
        public string ArUuid { get; set; }

        #region Fragmentation parameters

        public ushort FragmentNumber { get; set; }

        public bool IsFragment { get; set; }

        #endregion

        #region Frame parameters

        /// <summary>
        /// SerialNumber of request
        /// </summary>
        public byte SerialNumber { get; set; }

        /// <summary>
        /// SequenceNumber of request
        /// </summary>
        public uint SequenceNumber { get; set; }

        public byte Flags1 { get; set; }

        #endregion

        public bool IsFinished { get; set; }
        public bool ForceRefresh { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// An implicit read of a whole record, without trace or callback.
        /// </summary>
        public RecordParameters(IScannerDevice device, uint api, ushort slot, ushort subslot, ushort recordIndex)
            : this(device, api, slot, subslot, recordIndex, string.Empty, null, ScannerSettings.DefaultRecordLength)
        {
        }

        /// <summary>
        /// Builds a read. Trace follows tracePath, so an empty or null path turns tracing off, and
        /// KeepTrace copies keepConnection rather than taking its own argument. The shorter
        /// constructor above lands here with an empty path, no callback and
        /// ScannerSettings.DefaultRecordLength.
        /// </summary>
        public RecordParameters(IScannerDevice device, uint api, ushort slot, ushort subslot, ushort recordIndex, string tracePath, FrameCallback frameCallback,
                                int dataLength, bool keepConnection = false, bool waitForFack = true, bool forceRefresh = false, string arUuid = "")
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = recordIndex;
            Trace = !string.IsNullOrEmpty(tracePath);
            TracePath = tracePath;
            FrameCallback = frameCallback;
            Operation = RecordOperation.Read;
            DataLength = dataLength;
            KeepConnection = keepConnection;
            KeepTrace = keepConnection;
            WaitForFack = waitForFack;
            ForceRefresh = forceRefresh;
            ArUuid = arUuid;
        }

        /// <summary>
        /// Builds a write; DataLength and ForceRefresh stay at their defaults of 0 and false.
        /// </summary>
        public RecordParameters(IScannerDevice device, uint api, ushort slot, ushort subslot, ushort recordIndex, string tracePath, FrameCallback frameCallback,
                                byte[] recordData, bool keepConnection = false, bool waitForFack = true, string arUuid = "")
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = recordIndex;
            Trace = !string.IsNullOrEmpty(tracePath);
            TracePath = tracePath;
            FrameCallback = frameCallback;
            Operation = RecordOperation.Write;
            // A null payload becomes an empty array, so later reads of RecordData never see null.
            RecordData = recordData ?? new byte[0];
            KeepConnection = keepConnection;
            KeepTrace = keepConnection; // Only trace will be kept while the keepConnection is true
            WaitForFack = waitForFack;
            ArUuid = arUuid;
        }

        /// <summary>
        /// Api, Slot, Subslot, Index and DataLength stay 0 and RecordData stays null; unlike the
        /// other constructors, keepTrace is taken independently of keepConnection.
        /// </summary>
        public RecordParameters(IScannerDevice device, string tracePath, FrameCallback frameCallback, RecordOperation operation, bool keepConnection = false,
                                bool keepTrace = false, string arUuid = "")
        {
            Device = device;
            Trace = !string.IsNullOrEmpty(tracePath);
            TracePath = tracePath;
            FrameCallback = frameCallback;
            Operation = operation;
            KeepConnection = keepConnection;
            KeepTrace = keepTrace;
            WaitForFack = true;
            // This is the only constructor that starts with IsFinished true.
            IsFinished = true;
            ArUuid = arUuid;
        }

        #endregion
    }
}
