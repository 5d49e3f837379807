using Prism.Events;
using Dorroro.Common.Events;
namespace Dorroro.Gui.Common.Events.IOCheck
{
    /// <summary>
    /// Payload is IoCheckEventArgs from Dorroro.Common.Events, not a GUI type.
    /// </summary>
    public class IoCheckMessageEvent: PubSubEvent<IoCheckEventArgs>
    {
    }
}
