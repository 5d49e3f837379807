/*
 * Contract for the comparison state that views share: the two snapshots being compared, the active
 * snapshot, the selected devices, the device and file list view models, and the comparison
 * configuration.
 */
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.Comparison;
using Velteza.Common.Base;

namespace Dorroro.Gui.Modules.ComparisonModule.DataManagement
{
    public interface IComparisonDataManager
    {
        bool IsOnlineSelected { get; }

        ComparisonConfiguration ComparisonConfiguration { get; }

        OfflineSnapshot ActiveTopology { get; set; }

        /// <summary>
        /// ComparisonOnlineTopologyManager compares this by reference with the online entry and
        /// sets it to null when no adapter is selected.
        /// </summary>
        OfflineSnapshot FirstTopology { get; set; }

        OfflineSnapshot SecondTopology { get; set; }

        ViewDetails ViewDetails { get; set; }

        IDevice FirstDevice { get; set; }
        IDevice SecondDevice { get; set; }

        DeviceListViewModel FirstDeviceListVm { get; }

        DeviceListViewModel SecondDeviceListVm { get; }

        ComparisonFileListViewModel ModelFileListVm { get; }

        void ChangeSnapshot(ViewDetails viewDetails);
        void Subscribe();
        void Unsubscribe();
        void LoadSelectedTopology();
        void RemoveSnapshot(OfflineSnapshot snapshot);
    }
}
