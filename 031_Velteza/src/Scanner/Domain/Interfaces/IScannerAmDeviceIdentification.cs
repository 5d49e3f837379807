namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The identification of an asset.
    /// </summary>
    public interface IScannerAmDeviceIdentification
    {
        ushort DeviceId { get; set; }

        ushort DeviceSubId { get; set; }

        ushort VendorId { get; set; }

        ushort Organization { get; set; }
    }
}
