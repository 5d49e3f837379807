/*
 * Prism pub/sub event that passes an array of strings to each subscriber.
 */
using Prism.Events;
namespace Dorroro.Gui.Common.Events.CaptureProcessing
{
    public class AddCaptureFileEvent : PubSubEvent<string[]>
    {
    }
}
