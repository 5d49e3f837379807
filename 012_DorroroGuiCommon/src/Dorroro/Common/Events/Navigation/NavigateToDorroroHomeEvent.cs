/*
 * Prism publish-subscribe event with an object payload and no members of its own.
 */
using Prism.Events;

namespace Dorroro.Common.Events.Navigation
{
    public class NavigateToDorroroHomeEvent : PubSubEvent<object>
    {
    }
}
