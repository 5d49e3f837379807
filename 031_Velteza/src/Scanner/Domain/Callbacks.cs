namespace Velteza.Scanner.Domain
{
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Receives the answer to a record, connect, release or lookup request.
    /// </summary>
    public delegate void FrameCallback(ScannerResponse scannerResponse);

    /// <summary>
    /// Receives the outcome of a DCP set or identify request for a device.
    /// </summary>
    public delegate void DcpCallback(IScannerDevice device, DcpErrors error);

    /// <summary>
    /// Says whether the device with the given MAC answered a DCP identify request.
    /// </summary>
    public delegate void DcpIdentCallback(string mac, bool isAvailable);

    /// <summary>
    /// Receives one value read by an SNMP get-next request.
    /// </summary>
    public delegate void SnmpCallback(string ipAddress, string oid, string value);

    /// <summary>
    /// Called when a background task of the scanner has finished.
    /// </summary>
    public delegate void TaskCallback();

    /// <summary>
    /// Says whether a scan phase runs at all.
    /// </summary>
    public delegate bool PhaseFilter();

    /// <summary>
    /// Says whether a scan phase talks to the given device.
    /// </summary>
    public delegate bool CommunicationFilter(IScannerDevice device);
}
