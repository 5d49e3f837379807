/*
 * Prism pub/sub event that passes one IDevice instance to each subscriber.
 */
using Prism.Events;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Events.DeviceList
{
    public class HighlightDeviceInDeviceListEvent : PubSubEvent<IDevice>
    {
    }
}
