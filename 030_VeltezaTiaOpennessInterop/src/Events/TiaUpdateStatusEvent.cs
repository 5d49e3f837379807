/*
 * Prism event-aggregator event carrying a string payload to its subscribers.
 */
namespace Velteza.Tia.Openness.Interop.Events
{
    using Microsoft.Practices.Prism.Events;

    public class TiaUpdateStatusEvent : CompositePresentationEvent<string> { }
}
