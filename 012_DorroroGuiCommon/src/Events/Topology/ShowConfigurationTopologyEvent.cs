/*
 * Prism pub/sub event that passes a Dorroro.Domain.Topology to each subscriber.
 */
using Prism.Events;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class ShowConfigurationTopologyEvent : PubSubEvent<Dorroro.Domain.Topology>
    {
    }
}
