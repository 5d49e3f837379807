namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The PROFIenergy mode status of a device.
    /// </summary>
    public interface IScannerDevicePemStatus
    {
        IPeMode SourceMode { get; set; }

        IPeMode DestinationMode { get; set; }
    }
}
