/*
 * Prism pub/sub event that passes a single string to each subscriber.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events
{
    public class ShowSnapshotNamesEvent : PubSubEvent<string>
    {
    }
}
