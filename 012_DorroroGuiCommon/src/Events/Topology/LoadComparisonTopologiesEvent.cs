/*
 * Prism pub/sub event that passes LoadTopologiesEventArgs, holding two snapshots, to subscribers.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadComparisonTopologiesEvent : PubSubEvent<LoadTopologiesEventArgs>
    {
    }
}
