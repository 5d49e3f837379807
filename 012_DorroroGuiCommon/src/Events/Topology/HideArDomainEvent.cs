/*
 * Payload-free Prism event, so subscribers are notified with no arguments at all.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class HideArDomainEvent : PubSubEvent
    {
    }
}
