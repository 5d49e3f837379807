/*
 * Prism pub/sub event whose payload is typed only as object.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events
{
    public class RequestHelpEvent : PubSubEvent<object>
    {
    }
}
