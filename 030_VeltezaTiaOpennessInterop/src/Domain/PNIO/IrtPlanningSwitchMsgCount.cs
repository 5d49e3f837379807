/*
 * Holds three integer counts read from the Rx, RxLocal and TxLocal attributes; the Switch root
 * name applies only when serialized standalone.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Switch")]
    public class IrtPlanningSwitchMsgCount
    {
        [XmlAttribute("Rx")]
        public int Rx { get; set; }

        [XmlAttribute("RxLocal")]
        public int RxLocal { get; set; }

        [XmlAttribute("TxLocal")]
        public int TxLocal { get; set; }
    }
}
