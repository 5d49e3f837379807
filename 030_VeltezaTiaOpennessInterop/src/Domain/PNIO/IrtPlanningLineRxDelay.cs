namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Cable delay in front of a receive port, written as the element's text.
    /// </summary>
    [Serializable]
    [XmlRoot("LineRxDelay")]
    public class IrtPlanningLineRxDelay
    {
        [XmlText]
        public int Value { get; set; }
    }
}
