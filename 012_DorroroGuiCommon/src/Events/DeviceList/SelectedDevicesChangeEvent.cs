/*
 * Prism event whose arguments carry the affected devices, typed only as object, together with the
 * NotifyCollectionChangedAction that describes the change.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Prism.Events;

namespace Dorroro.Gui.Common.Events.DeviceList
{
    public class SelectedDevicesChangeEvent : PubSubEvent<SelectedDevicesChangeEventArgs>
    {
    }

    public class SelectedDevicesChangeEventArgs
    {
        public IEnumerable<object> Devices { get; set; }
        public NotifyCollectionChangedAction Action { get; set; }
    }
}
