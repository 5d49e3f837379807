/*
 * Prism pub/sub event whose payload is a single bool flag.
 */
using Prism.Events;
namespace Dorroro.Gui.Common.Events.IOCheck
{
    public class SubscribeIoCheckEvent : PubSubEvent<bool>
    {
    }
}
