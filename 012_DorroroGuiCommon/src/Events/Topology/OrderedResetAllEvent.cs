/*
 * Prism pub/sub event that passes a List of IPnInterfaceBase items to subscribers.
 */
using System.Collections.Generic;
using Prism.Events;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class OrderedResetAllEvent : PubSubEvent<List<IPnInterfaceBase>>
    {
    }
}
