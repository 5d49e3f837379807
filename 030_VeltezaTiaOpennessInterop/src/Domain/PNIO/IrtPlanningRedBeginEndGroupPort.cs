/*
 * Maps a Port element: the port number comes from the Nr attribute, and the optional RxPeriodGroup
 * and TxPeriodGroup children stay null when absent.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Port")]
    public class IrtPlanningRedBeginEndGroupPort
    {
        [XmlAttribute("Nr")]
        public int Nr { get; set; }

        [XmlElement("RxPeriodGroup")]
        public IrtPlanningRxPeriodGroup RxPeriodGroup { get; set; }

        [XmlElement("TxPeriodGroup")]
        public IrtPlanningTxPeriodGroup TxPeriodGroup { get; set; }
    }
}
