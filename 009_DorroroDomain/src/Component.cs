namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A component of a device with its identification.
    /// </summary>
    [Serializable]
    public class Component : IScannerComponent
    {
        public string Name { get; set; }

        public string OrderNumber { get; set; }

        public string SerialNumber { get; set; }

        public string HardwareVersion { get; set; }

        public string FirmwareVersion { get; set; }
    }
}
