/*
 * Prism publish-subscribe event whose payload carries both topologies and their comparison
 * settings.
 */
using Prism.Events;

namespace Dorroro.Common.Events.Navigation.Comparison
{
    public class LoadTopologiesForComparisonEvent : PubSubEvent<NavigateToComparisonEventData>
    {
    }
}
