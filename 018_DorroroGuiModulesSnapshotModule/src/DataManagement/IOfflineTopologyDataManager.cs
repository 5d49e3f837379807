/*
 * Contract for holding the offline snapshot view models and device collection as settable
 * properties, with operations to load snapshot files, show one snapshot, handle a removed snapshot
 * and reset to an empty state.
 */
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using System.Collections.Generic;

namespace Dorroro.Gui.Modules.SnapshotModule.DataManagement
{
  public interface IOfflineTopologyDataManager
  {
    DeviceDetailsViewModel DeviceDetailsVm { get; set; }
    DeviceListViewModel DeviceListVm { get; set; }
    FileListViewModel FileListVm { get; set; }
    SerializableCollection<IDevice> DeviceCollection { get; set; }
    void RemoveSnapshot(OfflineSnapshot removedSnapshot);
    void LoadSnapshotTopology(IEnumerable<string> path);
    void LoadSelectedTopology(OfflineSnapshot snapshot);
    void SetDefault();
  }
}
