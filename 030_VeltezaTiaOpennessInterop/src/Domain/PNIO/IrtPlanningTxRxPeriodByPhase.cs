/*
 * Same shape as IrtPlanningTxRxPeriod plus an integer Phase attribute. Its TxRxPeriod root name
 * applies only when serialized alone; nested, the containing property's XmlElement name is used.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriod")]
    public class IrtPlanningTxRxPeriodByPhase
    {
        [XmlAttribute("Phase")]
        public int Phase { get; set; }

        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }

        [XmlAttribute("MaxPortActivity")]
        public int MaxPortActivity { get; set; }
    }
}
