/*
 * Same three integer attributes as IrtPlanningSwitchLocalPeriod (Start, End and Duration) under
 * the root name LocalRxPeriodNoSync; Duration is stored as read.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("LocalRxPeriodNoSync")]
    public class IrtPlanningSwitchLocalRxPeriodNoSync
    {
        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }
    }
}
