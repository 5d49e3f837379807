/*
 * Maps a DfpFrame element whose five integers are XML attributes rather than child elements; each
 * must hold integer text or deserialization fails, and a missing one reads as 0.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("DfpFrame")]
    public class IrtPlanningMessageDfpFrame
    {
        [XmlAttribute("SFId")]
        public int SfId { get; set; }

        [XmlAttribute("Length")]
        public int Length { get; set; }

        [XmlAttribute("SFLength")]
        public int SfLength { get; set; }

        [XmlAttribute("Padding")]
        public int Padding { get; set; }

        [XmlAttribute("Duration")]
        public int Duration { get; set; }
    }
}
