namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// One planned message; a message packed into a dynamic frame carries its DfpFrame.
    /// </summary>
    [Serializable]
    [XmlRoot("Message")]
    public class IrtPlanningMessage
    {
        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Length")]
        public int Length { get; set; }

        [XmlAttribute("Phase")]
        public int Phase { get; set; }

        [XmlAttribute("Reduction")]
        public int Reduction { get; set; }

        [XmlElement("DfpFrame")]
        public IrtPlanningMessageDfpFrame DfpFrame { get; set; }
    }
}
