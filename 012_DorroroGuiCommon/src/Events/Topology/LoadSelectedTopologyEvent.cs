/*
 * Prism pub/sub event that passes one OfflineSnapshot to each subscriber.
 */
using Prism.Events;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadSelectedTopologyEvent : PubSubEvent<OfflineSnapshot>
    {
    }
}
