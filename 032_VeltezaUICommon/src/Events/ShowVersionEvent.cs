using Prism.Events;

namespace Velteza.UI.Common.Events
{
    /// <summary>
    /// Asks for the version window.
    /// </summary>
    public class ShowVersionEvent : PubSubEvent<object>
    {
    }
}
