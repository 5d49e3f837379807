/*
 * Holds one port of an interface. Only Id, Name, Label, PositionNumber and MediumPortType go to
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Enums;

namespace Velteza.Tia.Openness.Interop.Domain.HW
{
    [Serializable]
    [XmlRoot("Port")]
    public class TiaPort
    {
        public TiaPort()
        {
            // PartnerPorts holds direct references to other port objects and is excluded from XML,
            // so links between ports do not survive an XML round-trip.
            PartnerPorts = new List<TiaPort>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("PositionNumber")]
        public int PositionNumber { get; set; }

        [XmlAttribute("MediumPortType")]
        public MediumPortTypeEnum MediumPortType { get; set; }

        // non serializable
        [XmlIgnore]
        public List<TiaPort> PartnerPorts { get; set; }

        [XmlIgnore]
        public TiaInterface Parent { get; set; }
    }
}
