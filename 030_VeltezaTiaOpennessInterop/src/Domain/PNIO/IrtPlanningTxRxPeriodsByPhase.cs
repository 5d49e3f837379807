/*
 * Wraps one TxRxPeriod child, held in a single property rather than a list; it stays null when
 * absent.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriodsByPhase")]
    public class IrtPlanningTxRxPeriodsByPhase
    {
        [XmlElement("TxRxPeriod")]
        public IrtPlanningTxRxPeriodByPhase TxRxPeriod { get; set; }
    }
}
