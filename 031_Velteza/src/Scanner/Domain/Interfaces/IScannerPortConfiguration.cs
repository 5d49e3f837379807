namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The configuration of a port.
    /// </summary>
    public interface IScannerPortConfiguration
    {
        uint PortNumber { get; set; }

        uint VendorId { get; set; }

        uint DeviceId { get; set; }

        string VendorName { get; set; }
    }
}
