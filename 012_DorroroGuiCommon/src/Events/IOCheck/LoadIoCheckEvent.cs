/*
 * Prism pub/sub event that passes one IDevice instance to each subscriber.
 */
using Dorroro.Domain;

using Prism.Events;
namespace Dorroro.Gui.Common.Events.IOCheck
{
    public class LoadIoCheckEvent: PubSubEvent<IDevice>
    {
    }
}
