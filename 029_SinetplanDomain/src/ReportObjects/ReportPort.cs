/*
 * Describes one port for the report: its device, interface and port names, the partner device on
 * the other end and its queue memory utilization. The constructor starts the names as empty
 * strings. UtilizationLevel is not serialized, so it reads back as the enum's default after
 * loading from XML.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Port")]
    public class ReportPort
    {
        public ReportPort()
        {
            DeviceName = string.Empty;
            InterfaceName = string.Empty;
            PortName = string.Empty;
            PartnerDeviceName = string.Empty;
        }

        [XmlElement(ElementName = "DeviceName")]
        public string DeviceName { get; set; }

        [XmlElement(ElementName = "InterfaceName")]
        public string InterfaceName { get; set; }

        [XmlElement(ElementName = "PortName")]
        public string PortName { get; set; }

        [XmlElement(ElementName = "PartnerDeviceName")]
        public string PartnerDeviceName { get; set; }

        [XmlElement(ElementName = "QueueMemoryUtilization")]
        public double QueueMemoryUtilization { get; set; }

        [XmlIgnore]
        public UtilizationLevel UtilizationLevel { get; set; }
    }
}
