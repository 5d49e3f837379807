/*
 * Prism pub/sub event that passes a sequence of strings to subscribers.
 */
using Prism.Events;
using System.Collections.Generic;
namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadSnapshotTopologyEvent: PubSubEvent<IEnumerable<string>>
    {
    }
}
