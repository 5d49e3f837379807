/*
 * A period keyed by an integer Reduction attribute, with integer Start, End and Duration; unlike
 * the by-phase variant it carries no MaxPortActivity.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriod")]
    public class IrtPlanningTxRxPeriodByReduction
    {
        [XmlAttribute("Reduction")]
        public int Reduction { get; set; }

        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }
    }
}
