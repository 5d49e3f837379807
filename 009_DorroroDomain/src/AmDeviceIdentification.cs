namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The identification of an asset.
    /// </summary>
    [Serializable]
    public class AmDeviceIdentification : IScannerAmDeviceIdentification
    {
        public ushort DeviceId { get; set; }

        public ushort DeviceSubId { get; set; }

        public ushort VendorId { get; set; }

        public ushort Organization { get; set; }
    }
}
