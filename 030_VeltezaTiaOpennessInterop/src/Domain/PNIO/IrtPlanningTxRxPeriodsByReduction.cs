/*
 * Holds TxRxPeriod children placed directly under TxRxPeriodsByReduction with no wrapper; the
 * constructor starts the list empty, so a document with zero periods yields an empty list.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("TxRxPeriodsByReduction")]
    public class IrtPlanningTxRxPeriodsByReduction
    {
        public IrtPlanningTxRxPeriodsByReduction()
        {
            this.TxRxPeriods = new List<IrtPlanningTxRxPeriodByReduction>();
        }

        [XmlElement("TxRxPeriod")]
        public List<IrtPlanningTxRxPeriodByReduction> TxRxPeriods { get; set; }
    }
}
