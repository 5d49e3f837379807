using Prism.Events;

namespace Velteza.UI.Common.Events
{
    /// <summary>
    /// Asks for the bug report window.
    /// </summary>
    public class ShowBugreportWindowEvent : PubSubEvent<object>
    {
    }
}
