using Prism.Events;

namespace Dorroro.Gui.Common.Events.ProfiEnergy
{
    /// <summary>
    /// Command to wake up device using the device's MAC address
    /// </summary>
    public class WakeUpDeviceByMacEvent : PubSubEvent<string>
    {
    }
}
