/*
 * Groups the report's flows into two lists of ReportFlow items, written as PnioFlows and NrtFlows.
 * The constructor creates both lists, so callers can add to either without a null check.
 */
using System;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("ListOfFlows")]
    public class ReportFlows
    {
        public ReportFlows()
        {
            PnioFlows = new SerializableCollection<ReportFlow>();
            NrtFlows = new SerializableCollection<ReportFlow>();
        }

        [XmlElement(ElementName = "PnioFlows")]
        public SerializableCollection<ReportFlow> PnioFlows { get; set; }

        [XmlElement(ElementName = "NrtFlows")]
        public SerializableCollection<ReportFlow> NrtFlows { get; set; }
    }
}
