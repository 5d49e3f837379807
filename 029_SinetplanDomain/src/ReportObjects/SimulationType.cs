/*
 * Holds one network simulation result for the summary: its name, medium and high thresholds,
 * maximum outcome and result text. ResultEnum is not serialized, so only the text form of the
 * result survives writing and reading through XML.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("SimulationType")]
    public class SimulationType
    {
        public SimulationType()
        {
            Name = string.Empty;
            Result = string.Empty;
        }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "MediumThreshold")]
        public double MediumThreshold { get; set; }

        [XmlElement(ElementName = "HighThreshold")]
        public double HighThreshold { get; set; }

        [XmlElement(ElementName = "MaximumOutcome")]
        public double MaximumOutcome { get; set; }

        [XmlElement(ElementName = "Result")]
        public string Result { get; set; }

        [XmlIgnore]
        public ResultEnum ResultEnum { get; set; }
    }
}
