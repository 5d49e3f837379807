/*
 * Maps a TxRxPeriod element to integer Start, End and Duration attributes, each left at 0 when the
 * attribute is missing.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriod")]
    public class IrtPlanningSwitchTxRxPeriod
    {
        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }
    }
}
