/*
 * Prism pub/sub event that passes a single string to each subscriber.
 */
using Prism.Events;
namespace Dorroro.Gui.Common.Events.Topology
{
    public class LoadTiaTopologyEvent : PubSubEvent<string>
    {
    }
}
