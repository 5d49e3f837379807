/*
 * Coordinates the offline snapshot workspace with Prism navigation. When the workspace is
 * navigated to, it subscribes the offline data manager and its child view models to events and
 * fills the regions with the snapshot views. It then publishes the device collection and search
 * scope and checks that the selected snapshot file is still loaded. When the workspace is left, it
 * largely undoes these steps, clears search results and devices, and steps the indicator region
 * back. The layout sizes live in an owned SnapshotWorkspaceLayoutViewModel.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.SnapshotModule.DataManagement;
using Dorroro.Gui.Modules.SnapshotModule.Views;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gui.Modules.SnapshotModule.ViewModels
{
    public class SnapshotWorkspaceViewModel : ViewModelBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private IOfflineTopologyDataManager offlineDataManager;
        private SnapshotWorkspaceLayoutViewModel layout;
        private readonly ITopologyManager topologyManager;

        public SnapshotWorkspaceViewModel(IEventAggregator eventAggregator, IRegionManager regionManager,
            IOfflineTopologyDataManager offlineDataManager, ITopologyManager topologyManager)
        {
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.OfflineDataManager = offlineDataManager;
            this.topologyManager = topologyManager;
            this.Layout = new SnapshotWorkspaceLayoutViewModel();

            // The subscription uses the constructor argument rather than the property, so
            // replacing OfflineDataManager later leaves this handler on the original object. This
            // method does not unsubscribe it when the workspace is left.
            this.eventAggregator.GetEvent<RemoveSnapshotEvent>().Subscribe(offlineDataManager.RemoveSnapshot);
        }

        #region Public properties

        public IOfflineTopologyDataManager OfflineDataManager
        {
            get { return this.offlineDataManager; }
            set
            {
                this.offlineDataManager = value;
                OnPropertyChanged("OfflineDataManager");
            }
        }

        #region Horizontal positioning
        public SnapshotWorkspaceLayoutViewModel Layout
        {
            get { return this.layout; }
            set
            {
                this.layout = value;
                OnPropertyChanged("Layout");
            }
        }

        #endregion
        #endregion

        #region Public methods

        #region Implementation of INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same instance is reused for every navigation request to this view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(
                new ToggleButtonEventArgs("ToggleSnapshot", false));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(
                new ToggleButtonEventArgs("ToggleNetworkAnalysis", false));

            // These calls remove handlers from the current OfflineDataManager, matching the
            // subscriptions made in OnNavigatedTo.
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Unsubscribe(this.OfflineDataManager.LoadSnapshotTopology);
            this.eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Unsubscribe(this.OfflineDataManager.LoadSelectedTopology);
            // Empty search results are published so that highlights from this workspace are
            // cleared.
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());

            eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(null);
            this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis"));

            // False makes the snapshot topology control drop its highlight, print, relayout and
            // domain handlers.
            this.eventAggregator.GetEvent<SubscribeSnapshotEvent>().Publish(false);

            this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(ShowHelp);

            // Navigate back from panel region in order to return to modules panel (e.g. critical failure scenarios)
            // do not use RequestNavigate(SnapshotIndicatorRegion)!
            this.regionManager.Regions[MainWindowRegions.IndicatorRegion].NavigationService.Journal.GoBack();

            this.regionManager.RequestNavigate(MainWindowRegions.SearchRegion, "EmptySearchBoxAreaControl");
            this.OfflineDataManager.DeviceListVm.UnsubscribeEvents();
            this.OfflineDataManager.DeviceDetailsVm.UnsubscribeEvents();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(
                new ToggleButtonEventArgs("ToggleSnapshot", true));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(
                new ToggleButtonEventArgs("ToggleNetworkAnalysis", true));

            // The child view models are subscribed before the views are navigated in and before
            // device data is published.
            this.OfflineDataManager.DeviceListVm.SubscribeEvents();
            this.OfflineDataManager.DeviceDetailsVm.SubscribeEvents();

            this.regionManager.RequestNavigate("SnapshotRegion", "SnapshotTopologyControl");
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "SnapshotToolbar");
            this.regionManager.RequestNavigate(MainWindowRegions.SearchRegion, "SearchBoxControl");

            // The final true asks Prism to keep a strong reference to the handler, and delivery
            // happens on the publishing thread.
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Subscribe(this.OfflineDataManager.LoadSnapshotTopology, Prism.Events.ThreadOption.PublisherThread, true);
            // True makes the topology control subscribe its handlers again and reapply any
            // existing highlight.
            this.eventAggregator.GetEvent<SubscribeSnapshotEvent>().Publish(true);

            eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(this.OfflineDataManager.DeviceCollection);

            eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(ShowHelp);

            this.eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Subscribe(this.OfflineDataManager.LoadSelectedTopology);
            // A null DeviceCollection becomes an empty list, so the search still gets a valid,
            // empty scope tied to the device list grid.
            IList<IDevice> devices = this.OfflineDataManager.DeviceCollection?.ToList() ?? new List<IDevice>();
            this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", devices.ToList<ISearchable>(), Dorroro.Common.Static.DataGridIds.DeviceList));

            this.regionManager.RequestNavigate(MainWindowRegions.IndicatorRegion, typeof(SnapshotConnectionIndicatorView).Name);

            // The offline-mode help page is shown as soon as the workspace opens.
            ShowHelp(null);
            CheckSelectedTopologies();
        }

        private void CheckSelectedTopologies()
        {
            // This should not occur
            if (this.OfflineDataManager.FileListVm.SelectedFile == null)
            {
                // When nothing is selected, SetDefault is asked to pick a file. The check below
                // then tests that file as well.
                this.OfflineDataManager.SetDefault();
            }

            // A selected file that topologyManager no longer lists among OfflineSnapshots is
            // removed through RemoveSnapshot.
            if (this.OfflineDataManager.FileListVm.SelectedFile != null &&
                !topologyManager.OfflineSnapshots.Contains(this.OfflineDataManager.FileListVm.SelectedFile))
            {
                // Snapshot no longer loaded. Select default.
                this.OfflineDataManager.RemoveSnapshot(this.OfflineDataManager.FileListVm.SelectedFile);
            }

        }

        private void ShowHelp(object param)
        {
            this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(@"CoreModules\Help\ohOfflineMode.html"));
        }
        #endregion

        #endregion
    }
}
