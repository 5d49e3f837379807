/*
 * Tx counterpart of IrtPlanningRxPeriodGroup, with the same integer Nr, Start, End and Phase
 * attributes under the root name TxPeriodGroup.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxPeriodGroup")]
    public class IrtPlanningTxPeriodGroup
    {
        [XmlAttribute("Nr")]
        public int Nr { get; set; }

        [XmlAttribute("Start")]
        public int Start { get; set; }

        [XmlAttribute("End")]
        public int End { get; set; }

        [XmlAttribute("Phase")]
        public int Phase { get; set; }
    }
}
