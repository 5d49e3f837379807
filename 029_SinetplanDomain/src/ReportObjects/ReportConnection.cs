/*
 * Describes one link between a source and a destination device port for the report, with the
 * utilization at each end and the cable type. The two UtilizationLevel properties are not
 * serialized and live only in memory.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Connection")]
    public class ReportConnection
    {
        /// <summary>
        /// Only the device names start empty; SourcePort, DestinationPort and TypeOfCable stay null
        /// until set, and XmlSerializer then leaves their elements out.
        /// </summary>
        public ReportConnection()
        {
            SourceDeviceName = string.Empty;
            DestinationDeviceName = string.Empty;
        }

        [XmlElement(ElementName = "SourceDeviceName")]
        public string SourceDeviceName { get; set; }

        [XmlElement(ElementName = "SourcePort")]
        public string SourcePort { get; set; }

        [XmlElement(ElementName = "DestinationDeviceName")]
        public string DestinationDeviceName { get; set; }

        [XmlElement(ElementName = "DestinationPort")]
        public string DestinationPort { get; set; }

        [XmlElement(ElementName = "SourceUtilization")]
        public double SourceUtilization { get; set; }

        [XmlElement(ElementName = "DestinationUtilization")]
        public double DestinationUtilization { get; set; }

        [XmlElement(ElementName = "TypeOfCable")]
        public string TypeOfCable { get; set; }

        [XmlIgnore]
        public UtilizationLevel SourceUtilizationLevel { get; set; }

        [XmlIgnore]
        public UtilizationLevel DestinationUtilizationLevel { get; set; }
    }
}
