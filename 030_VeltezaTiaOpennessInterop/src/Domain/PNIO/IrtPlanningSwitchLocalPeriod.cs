/*
 * Maps a LocalPeriod element with integer Start, End and Duration attributes; Duration is read as
 * written, not computed from Start and End.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("LocalPeriod")]
    public class IrtPlanningSwitchLocalPeriod
    {
        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }
    }
}
