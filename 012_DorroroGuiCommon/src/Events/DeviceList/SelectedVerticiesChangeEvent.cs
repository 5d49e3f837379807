/*
 * Prism event that reuses SelectedDevicesChangeEventArgs from the device list events as its
 * payload.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events.DeviceList
{
    public class SelectedVerticiesChangeEvent : PubSubEvent<SelectedDevicesChangeEventArgs>
    {
    }
}
