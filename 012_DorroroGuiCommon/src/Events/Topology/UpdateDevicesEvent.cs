/*
 * Prism pub/sub event that passes a SerializableCollection of IDevice items to each subscriber.
 */
using Prism.Events;
using Dorroro.Domain;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class UpdateDevicesEvent : PubSubEvent<SerializableCollection<IDevice>>
    {
    }
}
