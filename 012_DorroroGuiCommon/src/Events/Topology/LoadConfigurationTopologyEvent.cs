/*
 * Prism pub/sub event that passes a sequence of strings to subscribers.
 */
using System.Collections.Generic;

using Prism.Events;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadConfigurationTopologyEvent : PubSubEvent<IEnumerable<string>>
    {
    }
}
