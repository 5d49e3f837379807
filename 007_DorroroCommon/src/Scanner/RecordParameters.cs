/*
 * Holds the settings for one record operation against a scanner device: the target addressed by
 * Api, Slot, Subslot and Index, the data and its length, tracing and connection options, fragment
 * and sequence counters, and how the device is reached. Every member is a plain settable property
 * except three derived flags.
 */
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Common.Scanner
{
    public class RecordParameters : IRecordParameters, IScannerRecordParameters
    {
        public IScannerDevice Device { get; set; }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        /// <summary>
        /// True only when TracePath is non-null and non-empty; there is no separate switch, so
        /// clearing the path turns tracing off.
        /// </summary>
        public bool Trace => !string.IsNullOrEmpty(TracePath);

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

        public bool IsFinished { get; set; }

        public bool IsFragment { get; set; }

        public ushort FragmentNumber { get; set; }

        public byte SerialNumber { get; set; }

        public uint SequenceNumber { get; set; }

        public byte Flags1 { get; set; }

        public string ArUuid { get; set; }

        /// <summary>
        /// UseIpAddress and UseMacAddress are each derived from their own string, so both are true
        /// when both addresses are set.
        /// </summary>
        public bool UseIpAddress => !string.IsNullOrEmpty(IpAddress);

        public bool UseMacAddress => !string.IsNullOrEmpty(MacAddress);

        public string IpAddress { get; set; }

        public string MacAddress { get; set; }

        public bool ForceRefresh { get; set; }
    }
}
