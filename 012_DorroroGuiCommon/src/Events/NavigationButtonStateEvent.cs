/*
 * Prism pub/sub event that passes ToggleButtonEventArgs to each subscriber.
 */
using Prism.Events;
using Dorroro.Gui.Common.Controls;

namespace Dorroro.Gui.Common.Events
{
    public class NavigationButtonStateEvent : PubSubEvent<ToggleButtonEventArgs>
    {
    }
}
