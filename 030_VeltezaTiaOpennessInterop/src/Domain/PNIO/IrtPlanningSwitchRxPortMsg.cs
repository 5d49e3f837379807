namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// A message received on a switch port, with its receive window.
    /// </summary>
    [Serializable]
    [XmlRoot("Msg")]
    public class IrtPlanningSwitchRxPortMsg
    {
        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }
    }
}
