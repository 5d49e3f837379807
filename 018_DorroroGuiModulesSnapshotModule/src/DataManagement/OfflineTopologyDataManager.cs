/*
 * Loads offline topology snapshots from files and shows the chosen one in read-only device list,
 * device details and file list view models, then broadcasts it through the event aggregator.
 * LoadSnapshotTopology runs on the dispatcher captured at construction. It adds each file through
 * the topology manager, reports failures in a message box, and then hands the last successfully
 * added snapshot to LoadSelectedTopology. SetDefault clears the device list and DeviceCollection
 * and publishes that empty state plus a null topology. RemoveSnapshot resets only when the removed
 * snapshot is the selected file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Common.Static;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.SnapshotModule.Properties;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.SnapshotModule.DataManagement
{
  public class OfflineTopologyDataManager : ViewModelBase, IOfflineTopologyDataManager
  {
    #region Fields

    private readonly Prism.Events.IEventAggregator eventAggregator;
    private readonly IMessageBoxService messageBoxService;
    private readonly ITopologyManager topologyManager;
    private SerializableCollection<IDevice> deviceCollection;
    private DeviceDetailsViewModel deviceDetailsVm;
    private DeviceListViewModel deviceListVm;
    private FileListViewModel fileListVm;
    /// <summary>
    /// Captured in the constructor, so LoadSnapshotTopology does its work on the constructing
    /// thread no matter which thread calls it.
    /// </summary>
    private System.Windows.Threading.Dispatcher dispatcher;

    #endregion

    #region Constructors

    public OfflineTopologyDataManager(IContainerProvider container, Prism.Events.IEventAggregator eventAggregator,
      IMessageBoxService messageBoxService,ITopologyManager topologyManager)
    {
      this.dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
      DeviceListVm = container.Resolve<DeviceListViewModel>();
      DeviceListVm.IsReadOnly = true;
      DeviceListVm.ShowOnlineDiagInfo = false;
      // The details view model copies this key below, so both carry "OfflineTopologyDetails".
      DeviceListVm.DeviceDetailsKey = "OfflineTopologyDetails";
      DeviceListVm.AreDeviceDetailsVisible = false;
      DeviceDetailsVm = container.Resolve<DeviceDetailsViewModel>();
      DeviceDetailsVm.IsReadOnly = true;
      DeviceDetailsVm.IsAllExpanded = true;
      DeviceDetailsVm.DeviceDetailsKey = DeviceListVm.DeviceDetailsKey;
      DeviceListVm.IsReadOnly = true;
      FileListVm = container.Resolve<FileListViewModel>();
      this.eventAggregator = eventAggregator;
      this.messageBoxService = messageBoxService;
      this.topologyManager = topologyManager;
    }

    #endregion

    #region Properties

    public DeviceListViewModel DeviceListVm
    {
      get => deviceListVm;
      set
      {
        deviceListVm = value;
        OnPropertyChanged("DeviceListVm");
      }
    }

    public DeviceDetailsViewModel DeviceDetailsVm
    {
      get => deviceDetailsVm;
      set
      {
        deviceDetailsVm = value;
        OnPropertyChanged("DeviceDetailsVm");
      }
    }

    public FileListViewModel FileListVm
    {
      get => fileListVm;
      set
      {
        fileListVm = value;
        OnPropertyChanged("FileListVm");
      }
    }

    public SerializableCollection<IDevice> DeviceCollection
    {
      get => deviceCollection;
      set
      {
        deviceCollection = value;
        OnPropertyChanged("DeviceCollection");
      }
    }

    #endregion

    #region Public methods

    public void LoadSnapshotTopology(IEnumerable<string> fileNames)
    {
      // Invoke is synchronous, so the caller waits until every file is processed and any error
      // boxes are closed.
      dispatcher.Invoke(() =>
      {
        Topology importedTopology = null;
        OfflineSnapshot offlineSnapshot = null;
        foreach (var fileName in fileNames)
        {
          // A null or empty name clears the view in the middle of the loop instead of being
          // skipped.
          if (!string.IsNullOrEmpty(fileName))
            try
            {
              offlineSnapshot = topologyManager.AddFile(new LoadTopologyFromFileArgs(fileName, true, true));
              // Each successful add overwrites the previous result, so only the last one counts.
              importedTopology = offlineSnapshot.Topology;
            }
            catch (Exceptions.DorroroException ex)
            {
              // Domain exceptions show their own message unchanged under the loading-failed title.
              var title = Resources.Msg_SnapshotModule_ViewModels_SnapshotWorkspace_LoadingFailedTitle;
              messageBoxService.ShowError(title, ex.Message);
            }
            catch (InvalidOperationException ex)
            {
              // The generic failure text is prefixed to the exception message.
              var title = Resources.Msg_SnapshotModule_ViewModels_SnapshotWorkspace_LoadingFailedTitle;
              var msg = string.Format("{0} {1}",
                Resources.Msg_SnapshotModule_ViewModels_SnapshotWorkspace_LoadingFailedMsg, ex.Message);
              messageBoxService.ShowError(title, msg);
            }
            catch (TargetInvocationException)
            {
              // Only the generic text is shown. Exception types not caught here leave the loop and
              // escape Invoke.
              var title = Resources.Msg_SnapshotModule_ViewModels_SnapshotWorkspace_LoadingFailedTitle;
              var msg = Resources.Msg_SnapshotModule_ViewModels_SnapshotWorkspace_LoadingFailedMsg;
              messageBoxService.ShowError(title, msg);
            }
          else
            SetDefault();
        }

        // For files "a", "" and "b" where "b" throws, "a" is added, the empty name resets the
        // view, "b" shows an error, and "a" is then displayed. If the last added snapshot has a
        // null topology, nothing is displayed.
        if (importedTopology != null)
          LoadSelectedTopology(offlineSnapshot);
      });
    }

    public void LoadSelectedTopology(OfflineSnapshot selectedSnapshot)
    {
      // A null snapshot or a null topology is a no-op that leaves the current display as it is.
      if (selectedSnapshot != null)
      {
        var topology = selectedSnapshot.Topology;
        if (topology != null)
        {
          FileListVm.SetSelectedFile(selectedSnapshot);
          // The list view model and DeviceCollection get the same collection instance from the
          // topology.
          DeviceListVm.SetDeviceList(topology.DeviceCollection);
          DeviceListVm.IsReadOnly = true;
          DeviceCollection = topology.DeviceCollection;
          eventAggregator.GetEvent<ShowSnapshotTopologyEvent>()
            .Publish(topology);
          eventAggregator.GetEvent<UpdateDevicesEvent>()
            .Publish(topology.DeviceCollection);
          // The event is published with no payload.
          eventAggregator.GetEvent<HideArDomainEvent>()
            .Publish();
          // If the topology's collection is null, the search receives an empty list.
          var searchableObjects = DeviceCollection?.ToList() ?? new List<IDevice>();
          eventAggregator.GetEvent<SearchEvent>()
            .Publish(new SearchEventArgs("NetworkAnalysis", searchableObjects.ToList<ISearchable>(),
              DataGridIds.DeviceList));
        }
      }
    }

    public void RemoveSnapshot(OfflineSnapshot snapshot)
    {
      // A snapshot other than the selected one leaves the display untouched.
      if (FileListVm.SelectedFile == snapshot)
        SetDefault();
    }

    public void SetDefault()
    {
      // The list and DeviceCollection receive two separate empty collections.
      DeviceListVm.SetDeviceList(new SerializableCollection<IDevice>());
      DeviceListVm.IsReadOnly = true;
      DeviceCollection = new SerializableCollection<IDevice>();
      eventAggregator.GetEvent<UpdateDevicesEvent>()
        .Publish(DeviceCollection);
      var searchableObjects = DeviceCollection?.ToList() ?? new List<IDevice>();
      eventAggregator.GetEvent<SearchEvent>()
        .Publish(new SearchEventArgs("NetworkAnalysis", searchableObjects.ToList<ISearchable>(),
          DataGridIds.DeviceList));
      // The null topology is published last, after the empty devices and search list.
      eventAggregator.GetEvent<ShowSnapshotTopologyEvent>()
        .Publish(null);
    }

    #endregion
  }
}
