/*
 * Holds one entry of the report's device list: name, type, IP settings, role, vendor, order number
 * and software and hardware versions. The constructor starts every string as empty, so each string
 * element is written even when the value is unknown.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Device")]
    public class ReportDevice
    {
        public ReportDevice()
        {
            DeviceName = string.Empty;
            DeviceType = string.Empty;
            IpAddress = string.Empty;
            SubnetMask = string.Empty;
            Gateway = string.Empty;
            VendorName = string.Empty;
            OrderNumber = string.Empty;
            SoftwareVersion = string.Empty;
            HardwareVersion = string.Empty;
        }

        /// <summary>
        /// Id is not serialized; it stays in memory only and reads back as 0 after loading from
        /// XML.
        /// </summary>
        [XmlIgnore]
        public int Id { get; set; }

        [XmlElement(ElementName = "DeviceName")]
        public string DeviceName { get; set; }

        [XmlElement(ElementName = "DeviceType")]
        public string DeviceType { get; set; }

        [XmlElement(ElementName = "IpAddress")]
        public string IpAddress { get; set; }

        [XmlElement(ElementName = "SubnetMask")]
        public string SubnetMask { get; set; }

        [XmlElement(ElementName = "Gateway")]
        public string Gateway { get; set; }

        /// <summary>
        /// XmlSerializer writes the SnpDeviceRole enum by its member name, not its numeric value.
        /// </summary>
        [XmlElement(ElementName = "Role")]
        public SnpDeviceRole Role { get; set; }

        [XmlElement(ElementName = "VendorName")]
        public string VendorName { get; set; }

        [XmlElement(ElementName = "OrderNumber")]
        public string OrderNumber { get; set; }

        [XmlElement(ElementName = "SoftwareVersion")]
        public string SoftwareVersion { get; set; }

        [XmlElement(ElementName = "HardwareVersion")]
        public string HardwareVersion { get; set; }
    }
}
