namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The topology section of the planning output, kept as the elements that were read.
    /// </summary>
    [Serializable]
    [XmlRoot("Topology")]
    public class IrtPlanningTopology
    {
        [XmlAnyElement]
        public XmlElement[] Elements { get; set; }
    }
}
