/*
 * Prism publish-subscribe event with a bool payload; its empty constructor adds nothing.
 */
using Prism.Events;

namespace Dorroro.Common.Events.Navigation
{
    public class NavigateToNetworkAnalysisEvent : PubSubEvent<bool>
    {
        public NavigateToNetworkAnalysisEvent()
        {
        }
    }
}
