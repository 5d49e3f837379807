/*
 * Maps the Results element into three integer child elements, UsedPhases, MinPhaseNumber and
 * MaxPhaseNumber, each left at 0 when missing.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Results")]
    public class IrtPlanningResults
    {
        [XmlElement("UsedPhases")]
        public int UsedPhases { get; set; }

        [XmlElement("MinPhaseNumber")]
        public int MinPhaseNumber { get; set; }

        [XmlElement("MaxPhaseNumber")]
        public int MaxPhaseNumber { get; set; }
    }
}
