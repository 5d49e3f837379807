namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Timing description of a switch type. Only the name is read as such; the other attributes
    /// are kept as they were read.
    /// </summary>
    [Serializable]
    [XmlRoot("SwitchType")]
    public class IrtPlanningSwitchType
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] Attributes { get; set; }
    }
}
