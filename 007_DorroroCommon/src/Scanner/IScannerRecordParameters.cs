using Velteza.Scanner.Domain.Interfaces;
using System;

namespace Dorroro.Common.Scanner
{
    /// <summary>
    /// This is the signature for a single-shot callback method providing to the scanner, what to do with captured
    /// data.
    /// </summary>
    /// <param name="response">The captured data.</param>
    public delegate void FrameCallback(ScannerResponse response);

    /// <summary>
    /// The list of parameters, that should be send to the reading of a record by the scanner.
    /// </summary>
    public interface IScannerRecordParameters
    {
        /// <summary>
        /// The device to read the record from.
        /// </summary>
        IScannerDevice Device { get; set; }

        /// <summary>
        /// The record API.
        /// </summary>
        uint Api { get; set; }

        /// <summary>
        /// The slot of the record data.
        /// </summary>
        ushort Slot { get; set; }

        /// <summary>
        /// The subslot of the record data.
        /// </summary>
        ushort Subslot { get; set; }

        /// <summary>
        /// The index of the record.
        /// </summary>
        ushort Index { get; set; }

        /// <summary>
        /// Indacator, if the transaction shout be traced.
        /// </summary>
        bool Trace { get; }

        /// <summary>
        /// Defines the path to trace to.
        /// </summary>
        string TracePath { get; set; }

        /// <summary>
        /// Callback method for captured data.
        /// </summary>
        FrameCallback FrameCallback { get; set; }

        /// <summary>
        /// The DCE/RPC operation.
        /// </summary>
        RecordOperation Operation { get; set; }

        /// <summary>
        /// The record data, depending on the operation.
        /// </summary>
        byte[] RecordData { get; set; }

        /// <summary>
        /// The length of the record data.
        /// </summary>
        int DataLength { get; set; }

        /// <summary>
        /// Indacator, if the connection should stay open after the transaction.
        /// </summary>
        bool KeepConnection { get; set; }

        /// <summary>
        /// Indacator, wether the trace should be kept or be deleted.
        /// </summary>
        bool KeepTrace { get; set; }

        /// <summary>
        /// Indicator wether to wait for a fack.
        /// </summary>
        bool WaitForFack { get; set; }

        /// <summary>
        /// Indicator, wether the supervisor AR should be used or not.
        /// </summary>
        bool UseSupervisorAr { get; set; }

        /// <summary>
        /// Indicator, wether the advanced startup mode should be used or not.
        /// </summary>
        bool UseAdvancedStartupMode { get; set; }

        /// <summary>
        /// Indacator, if the record transaction is finished.
        /// </summary>
        bool IsFinished { get; set; }

        /// <summary>
        /// Indacator, if the record transaction has more fragments.
        /// </summary>
        bool IsFragment { get; set; }

        /// <summary>
        /// Indacator of the fragment number.
        /// </summary>
        ushort FragmentNumber { get; set; }

        /// <summary>
        /// The serial number of the transaction.
        /// </summary>
        byte SerialNumber { get; set; }

        /// <summary>
        /// Indacator of the SeqNo.
        /// </summary>
        uint SequenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the Flags1
        /// </summary>
        byte Flags1 { get; set; }

        /// <summary>
        /// The AR Uuid.
        /// </summary>
        string ArUuid { get; set; }

        /// <summary>
        /// Indacator, if an IP-Address is to be used.
        /// </summary>
        bool UseIpAddress { get; }

        /// <summary>
        /// Indacator, if a Mac-Address is to be used.
        /// </summary>
        bool UseMacAddress { get; }

        /// <summary>
        /// The IP-Address of the device.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// The Mac-Address of the device.
        /// </summary>
        string MacAddress { get; set; }

        /// <summary>
        /// Indacator, wether to refresh the scanner after operation.
        /// Only applies to operations Read and Write.
        /// </summary>
        bool ForceRefresh { get; set; }
    }
}
