/*
 * Maps the CalculatedValues attributes of a preplanning document: StartupMode as unparsed text,
 * plus two booleans and two integers. Boolean attributes must read true, false, 1 or 0, and
 * missing ones come back false.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("CalculatedValues")]
    public class IrtPreplanningCalculatedValues
    {
        [XmlAttribute("StartupMode")]
        public string StartupMode { get; set; }

        [XmlAttribute("FastForwarding")]
        public bool FastForwarding { get; set; }

        [XmlAttribute("FramePreamble")]
        public int FramePreamble { get; set; }

        [XmlAttribute("StartTime")]
        public int StartTime { get; set; }

        [XmlAttribute("RedundancyExists")]
        public bool RedundancyExists { get; set; }
    }
}
