/*
 * Prism pub/sub event whose payload is a single bool flag.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class PrintTopologyEvent : PubSubEvent<bool>
    {
    }
}
