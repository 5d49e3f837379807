/*
 * Prism event with a string payload whose type also exposes a settable Message.
 */
using Prism.Events;
namespace Dorroro.Gui.Common.Events
{
    public class SplashStatusEvent : PubSubEvent<string>
    {
        public string Message { get; set; }
    }
}
