/*
 * Holds the summary's list of simulation results, written as NetworkSimulations and created empty
 * by the constructor. IsGenerated is not serialized and exists only in memory.
 */
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.ReportObjects
{
    [System.Serializable]
    [XmlRoot("SummaryOverview")]
    public class SummaryOverview
    {
        public SummaryOverview()
        {
            NetworkSimulation = new SerializableCollection<SimulationType>();
        }

        [XmlElement(ElementName = "NetworkSimulations")]
        public SerializableCollection<SimulationType> NetworkSimulation { get; set; }

        [XmlIgnore]
        public bool IsGenerated { get; set; }
    }
}
