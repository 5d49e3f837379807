/*
 * Maps an RxPeriodGroup element with integer Nr, Start, End and Phase attributes, taken as written
 * with no range or ordering check between Start and End.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("RxPeriodGroup")]
    public class IrtPlanningRxPeriodGroup
    {
        [XmlAttribute("Nr")]
        public int Nr { get; set; }

        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Phase")]
        public int Phase { get; set; }
    }
}
