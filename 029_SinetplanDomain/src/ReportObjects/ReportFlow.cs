/*
 * Describes one traffic flow between two devices for the report, with its traffic class,
 * transmission type, maximum packet size, burst and sustainable rate. There is no constructor, so
 * string fields stay null until set and XmlSerializer omits those elements; Id is not serialized
 * and lives only in memory.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Flow")]
    public class ReportFlow
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "SourceDeviceName")]
        public string SourceDeviceName { get; set; }

        [XmlElement(ElementName = "DestinationDeviceName")]
        public string DestinationDeviceName { get; set; }

        [XmlElement(ElementName = "TrafficClass")]
        public string TrafficClass { get; set; }

        [XmlElement(ElementName = "TransmissionType")]
        public string TransmissionType { get; set; }

        [XmlElement(ElementName = "MaxPacketSize")]
        public long MaxPacketSize { get; set; }

        [XmlElement(ElementName = "Burst")]
        public long Burst { get; set; }

        [XmlElement(ElementName = "SustainableRate")]
        public long SustainableRate { get; set; }
    }
}
