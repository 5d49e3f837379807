namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The configuration of a port of an IO-Link master module, with the identification texts that
    /// IO-Link calls read from the device at the port.
    /// </summary>
    [Serializable]
    public class PortConfiguration : IScannerPortConfiguration
    {
        public uint PortNumber { get; set; }

        public uint VendorId { get; set; }

        public uint DeviceId { get; set; }

        public string VendorName { get; set; }

        public bool NewIoLinkImplementation { get; set; }

        public string VendorText { get; set; }

        public string ProductName { get; set; }

        public string ProductId { get; set; }

        public string ProductText { get; set; }

        public string SerialNumber { get; set; }

        public string HardwareRevision { get; set; }

        public string FirmwareRevision { get; set; }

        public string ApplicationSpecificTag { get; set; }

        /// <summary>
        /// Drops what was read about the device at the port, as when another device is plugged in.
        /// </summary>
        public void ClearInformation()
        {
            VendorName = null;
            VendorText = null;
            ProductName = null;
            ProductId = null;
            ProductText = null;
            SerialNumber = null;
            HardwareRevision = null;
            FirmwareRevision = null;
            ApplicationSpecificTag = null;
        }
    }
}
