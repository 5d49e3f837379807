/*
 * Holds two OfflineSnapshot values, first and second, which the constructor sets but which stay
 * publicly writable afterward. Neither is checked for null.
 */
using Dorroro.Common.Snapshots;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadTopologiesEventArgs
    {
        public LoadTopologiesEventArgs(OfflineSnapshot firstTopology, OfflineSnapshot secondTopology)
        {
            FirstTopology = firstTopology;
            SecondTopology = secondTopology;
        }

        public OfflineSnapshot FirstTopology { get; set; }
        public OfflineSnapshot SecondTopology { get; set; }
    }
}
