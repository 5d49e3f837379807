/*
 * Prism pub/sub event that passes one IPnInterfaceBase to each subscriber.
 */
using Prism.Events;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class ConfigureDeviceEvent : PubSubEvent<IPnInterfaceBase>
    {
    }
}
