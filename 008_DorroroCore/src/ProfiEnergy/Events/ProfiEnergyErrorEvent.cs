using Prism.Events;

namespace Dorroro.Core.ProfiEnergy.Events
{
    /// <summary>
    /// A PROFIenergy command was refused by the device; the payload is the message to show.
    /// </summary>
    public class ProfiEnergyErrorEvent : PubSubEvent<string>
    {
    }
}
