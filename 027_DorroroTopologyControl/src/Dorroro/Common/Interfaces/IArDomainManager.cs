using System.Collections.Generic;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.Gui.Common.DeviceContextMenu;


namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Manages highlight results in the topology to identify the AR domain
    /// </summary>
    public interface IArDomainManager : ISimpleArDomainManager
    {
        /// <summary>
        /// Highlight the AR domain in the asset view
        /// </summary>
        /// <param name="args">In parameters are the AR event and the camera view</param>
        /// <param name="createdDevices"></param>
        void HighlightArDomain(HighlightArDomainEventArgs args, IList<DeviceData> createdDevices);
        /// <summary>
        /// Removes the highlighting of the devices of the AR domain.
        /// </summary>
        /// <param name="createdDevices"></param>
        /// <param name="menuType">Identifies the context menu the call is going through</param>
        void HideArDomain(IList<DeviceData> createdDevices, ContextMenuType menuType);
        
    }
}
