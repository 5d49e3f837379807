/*
 * Prism pub/sub event whose payload is a single bool flag.
 */
using Prism.Events;

namespace Dorroro.Gui.Common.Events
{
    public class HideRightSpacing : PubSubEvent<bool>
    {
    }
}
