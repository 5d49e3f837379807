/*
 * Prism event whose payload pairs an initiator station name with a ContextMenuType. Both values
 * are get-only and set once in the constructor, and the name is stored without any null check.
 */
using Prism.Events;
using Dorroro.Gui.Common.DeviceContextMenu;

namespace Dorroro.Gui.Common.Events.Topology
{
    public class HighlightArDomainEvent: PubSubEvent<HighlightArDomainEventArgs>
    {
    }

    public class HighlightArDomainEventArgs
    {
        public HighlightArDomainEventArgs(string initiatorStationName, ContextMenuType contextMenuType)
        {
            InitiatorStationName = initiatorStationName;
            ContextMenuType = contextMenuType;
        }

        public string InitiatorStationName { get; }
        public ContextMenuType ContextMenuType { get; }
    }
}
