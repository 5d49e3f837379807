using Prism.Events;

namespace Velteza.UI.Common.Events
{
    /// <summary>
    /// Published once the main window is shown, so the splash screen closes.
    /// </summary>
    public class CloseSplashEvent : PubSubEvent<CloseSplashEvent>
    {
    }
}
