namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The parameters of one record read or write.
    /// </summary>
    public interface IScannerRecordParameters
    {
        IScannerDevice Device { get; set; }

        uint Api { get; set; }

        ushort Slot { get; set; }

        ushort Subslot { get; set; }

        ushort Index { get; set; }

        bool Trace { get; }

        string TracePath { get; set; }

        FrameCallback FrameCallback { get; set; }

        RecordOperation Operation { get; set; }

        int DataLength { get; set; }

        bool KeepConnection { get; set; }

        bool WaitForFack { get; set; }

        bool IsFinished { get; set; }

        bool IsFragment { get; set; }

        ushort FragmentNumber { get; set; }

        byte SerialNumber { get; set; }

        uint SequenceNumber { get; set; }

        byte Flags1 { get; set; }

        bool ForceRefresh { get; set; }

        /// <summary>
        /// The record written by a write request.
        /// </summary>
        byte[] RecordData { get; set; }

        /// <summary>
        /// The AR of an explicit record access; empty takes a new one.
        /// </summary>
        string ArUuid { get; set; }

        bool UseSupervisorAr { get; set; }
    }
}
