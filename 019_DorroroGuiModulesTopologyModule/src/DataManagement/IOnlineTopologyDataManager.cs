/*
 * Declares the online topology data holder: list and details view models, a waiting flag, a
 * refresh reporting success, and paired subscribe/unsubscribe calls.
 */
#region using

using Dorroro.Gui.Common.WpfControls.ViewModels;

#endregion

namespace Dorroro.Gui.Modules.TopologyModule.DataManagement
{
    public interface IOnlineTopologyDataManager
    {
        DeviceDetailsViewModel DeviceDetailsVm { get; set; }
        DeviceListViewModel DeviceListVm { get; set; }
        bool IsTopologyWaiting { get; set; }
        bool Refresh();
        void SubscribeEvents();
        void UnsubscribeEvents();
    }
}
