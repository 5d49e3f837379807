namespace Dorroro.Domain
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The configuration of a port of an IO-Link master module.
    /// </summary>
    [Serializable]
    public class PortConfiguration : IScannerPortConfiguration
    {
        public int PortNumber { get; set; }

        public int VendorId { get; set; }

        public string VendorName { get; set; }

        public bool NewIoLinkImplementation { get; set; }
    }
}
