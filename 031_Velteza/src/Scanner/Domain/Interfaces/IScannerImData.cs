namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The I&amp;M 0 data of a device or module.
    /// </summary>
    public interface IScannerImData
    {
        string ManufacturerID { get; set; }

        string OrderID { get; set; }

        string SerialNumber { get; set; }

        string HardwareRevision { get; set; }

        string SoftwareRevision { get; set; }

        string RevisionCounter { get; set; }

        string ProfileID { get; set; }

        string ProfileDetails { get; set; }

        string IMVersion { get; set; }

        ushort IMSupported { get; set; }

        /// <summary>
        /// The record processor fills Function, Location, InstallationDate and Descriptor from
        /// I&amp;M1 to I&amp;M3, and the fields above from I&amp;M0.
        /// </summary>
        string Function { get; set; }

        string Location { get; set; }

        string InstallationDate { get; set; }

        string Descriptor { get; set; }
    }
}
