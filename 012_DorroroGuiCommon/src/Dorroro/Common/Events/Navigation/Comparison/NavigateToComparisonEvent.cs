/*
 * Prism publish-subscribe event whose payload is typed only as object.
 */
using Prism.Events;

namespace Dorroro.Common.Events.Navigation.Comparison
{
    public class NavigateToComparisonEvent : PubSubEvent<object>
    {
    }
}
