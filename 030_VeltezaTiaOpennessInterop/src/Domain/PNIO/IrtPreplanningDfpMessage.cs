/*
 * Maps one Message inside a preplanning DfpFrame through seven integer attributes. Each is
 * optional in the XML, and a missing one reads as 0, the same as an explicit 0.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Message")]
    public class IrtPreplanningDfpMessage
    {
        [XmlAttribute("MsgId")]
        public int MsgId { get; set; }

        [XmlAttribute("RedundantMsgId")]
        public int RedundantMsgId { get; set; }

        [XmlAttribute("SFId")]
        public int SfId { get; set; }

        [XmlAttribute("Length")]
        public int Length { get; set; }

        [XmlAttribute("SFLength")]
        public int SfLength { get; set; }

        [XmlAttribute("AlignBytes")]
        public int AlignBytes { get; set; }

        [XmlAttribute("Padding")]
        public int Padding { get; set; }
    }
}
