/*
 * Payload of LoadTopologiesForComparisonEvent: two topologies, side A and side B, each with its
 * own file path, plus one comparison configuration shared by both sides.
 */
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;

namespace Dorroro.Common.Events.Navigation.Comparison
{
    public class NavigateToComparisonEventData
    {
        public IComparisonConfiguration Configuration { get; set; }

        public Topology TopologyA { get; set; }
        public Topology TopologyB { get; set; }

        public string TopologyAFilePath { get; set; }
        public string TopologyBFilePath { get; set; }
    }
}
