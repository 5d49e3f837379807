namespace Dorroro.Domain
{
    using System;
    using System.Xml.Serialization;
    using Dorroro.Domain.Base;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The identification and maintenance data (I&amp;M 0 to 3) of a device or module.
    /// </summary>
    [Serializable]
    public class IMData : NotifyPropertyChanged, IScannerImData
    {
        /// <summary>
        /// Only these six texts start empty; the revision counter, profile, version, function,
        /// location, installation date and descriptor texts stay null until set.
        /// </summary>
        public IMData()
        {
            this.ManufacturerID = string.Empty;
            this.ManufacturerName = string.Empty;
            this.OrderID = string.Empty;
            this.SerialNumber = string.Empty;
            this.HardwareRevision = string.Empty;
            this.SoftwareRevision = string.Empty;
        }

        public string ManufacturerID { get; set; }

        public string ManufacturerName { get; set; }

        public string OrderID { get; set; }

        [XmlIgnore]
        public string OrderIDWithoutSpaces => (this.OrderID ?? string.Empty).Replace(" ", string.Empty);

        public string SerialNumber { get; set; }

        public string HardwareRevision { get; set; }

        public string SoftwareRevision { get; set; }

        public string RevisionCounter { get; set; }

        public string ProfileID { get; set; }

        public string ProfileDetails { get; set; }

        public string IMVersion { get; set; }

        /// <summary>
        /// Bit n set means the device has I&amp;M record n.
        /// </summary>
        public ushort IMSupported { get; set; }

        /// <summary>
        /// Bit 1 (0x0002) flags I&amp;M 1, bit 2 flags I&amp;M 2 and bit 3 flags I&amp;M 3; bit 0
        /// is not tested here.
        /// </summary>
        [XmlIgnore]
        public bool IsIm1Supported => (this.IMSupported & 0x0002) != 0;

        [XmlIgnore]
        public bool IsIm2Supported => (this.IMSupported & 0x0004) != 0;

        [XmlIgnore]
        public bool IsIm3Supported => (this.IMSupported & 0x0008) != 0;

        public string Function { get; set; }

        public string Location { get; set; }

        public string InstallationDate { get; set; }

        public string Descriptor { get; set; }
    }
}
