/*
 * Maps a TxRxPeriod element with integer Start, End, Duration and MaxPortActivity attributes; two
 * sibling types share this root name, which matters only when serialized standalone.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriod")]
    public class IrtPlanningTxRxPeriod
    {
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
