using Prism.Events;

namespace Dorroro.Core.ProfiEnergy.Events
{
    /// <summary>
    /// A PROFIenergy command was carried out by the device; the payload is the message to show.
    /// </summary>
    public class ProfiEnergyInfoEvent : PubSubEvent<string>
    {
    }
}
