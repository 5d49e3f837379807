/*
 * Describes one port type of the generic device description with its latency, supported rates and
 * scheduler; the three text fields start empty. Latency is a double, while supported rates and the
 * scheduler are kept as text rather than parsed values.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Port")]
    public class ReportDeviceDescriptionPort
    {
        public ReportDeviceDescriptionPort()
        {
            PortTypeName = string.Empty;
            SupportedRates = string.Empty;
            Scheduler = string.Empty;
        }

        [XmlElement(ElementName = "PortTypeName")]
        public string PortTypeName { get; set; }

        [XmlElement(ElementName = "Latency")]
        public double Latency { get; set; }

        [XmlElement(ElementName = "SupportedRates")]
        public string SupportedRates { get; set; }

        [XmlElement(ElementName = "Scheduler")]
        public string Scheduler { get; set; }
    }
}
