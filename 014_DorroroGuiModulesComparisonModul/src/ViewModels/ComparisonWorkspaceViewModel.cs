/*
 * Drives the comparison workspace. On activation it navigates the comparison, toolbar and search
 * views into their regions, subscribes the data and online topology managers, enables the main
 * toolbar buttons and registers handlers for snapshot loading, comparison refresh, help and
 * refresh events. On deactivation it undoes these steps. Snapshot files arriving through
 * LoadSnapshotTopologyEvent are added to the topology manager on the dispatcher captured at
 * construction, and load errors are shown in message boxes. Comparison refresh publishes the first
 * and second selected topologies held by the comparison data manager, and refresh requests are
 * passed to the online topology manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Exceptions;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Common.WpfControls.Views;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.Views;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// ViewModel for the Comparison Module.
    /// </summary>
    public class ComparisonWorkspaceViewModel : ViewModelBase, INavigationAware
    {
        #region Fields

        private readonly ITopologyManager topologyManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly IMessageBoxService messageBoxService;

        private IComparisonDataManager comparisonDataManager;
        private ComparisonWorkspaceLayoutViewModel layout;
        private readonly IComparisonOnlineTopologyManager comparisonOnlineTopologyManager;
        /// <summary>
        /// Dispatcher of the thread that constructed the view model. LoadSnapshotTopology runs its
        /// work through it, so topology loading and error boxes happen on that thread even when the
        /// event is published from another one.
        /// </summary>
        private Dispatcher dispatcher;

        #endregion

        #region CTor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="eventAggregator">EventAggregator for Subscription/Publishing on controls</param>
        /// <param name="regionManager">Region for loading the views there</param>
        /// <param name="topologyManager">ITopologyManager for adding files</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="comparisonDataManager">The ComparisonDataManager</param>
        /// <param name="comparisonOnlineTopologyManager">The ComparisonOnlineTopologyManager</param>
        public ComparisonWorkspaceViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, ITopologyManager topologyManager, IMessageBoxService messageBoxService, IComparisonDataManager comparisonDataManager, IComparisonOnlineTopologyManager comparisonOnlineTopologyManager)
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;

            // A new layout view model is created for each workspace instance, and views reach its
            // splitter and width properties through Layout.
            this.Layout = new ComparisonWorkspaceLayoutViewModel();
            this.ComparisonDataManager = comparisonDataManager;

            this.topologyManager = topologyManager;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.messageBoxService = messageBoxService;

            this.comparisonOnlineTopologyManager = comparisonOnlineTopologyManager;

            // Register for refresh event...
            this.eventAggregator.GetEvent<NetworkAdapterChangedEvent>().Subscribe(this.Refresh);
        }
        #endregion

        #region Public

        /// <summary>
        /// Gets or sets Layout ViewModel.
        /// </summary>
        public ComparisonWorkspaceLayoutViewModel Layout
        {
            get { return this.layout; }
            set
            {
                this.layout = value;
                this.OnPropertyChanged("Layout");
            }
        }

        /// <summary>
        /// Gets or sets Comparison-GuiLogic.
        /// </summary>
        public IComparisonDataManager ComparisonDataManager
        {
            get { return this.comparisonDataManager; }
            set
            {
                this.comparisonDataManager = value;
                this.OnPropertyChanged("ComparisonDataManager");
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Handles two events. NetworkAdapterChangedEvent is subscribed once in the constructor and
        /// is not removed in OnNavigatedFrom. RefreshEvent is registered only while the workspace
        /// is active. The parameter is ignored.
        /// </summary>
        private void Refresh(object parameter)
        {
            this.comparisonOnlineTopologyManager.Refresh();
        }

        /// <summary>
        /// Add Snapshot topology
        /// </summary>
        /// <param name="fileNames">File  to load</param>
        /// <remarks>Do not change names to comparison, otherwhise the model/snapshot lists are connected to the comparison lists.</remarks>
        private void LoadSnapshotTopology(IEnumerable<string> fileNames)
        {
            // Invoke is synchronous, so whoever publishes LoadSnapshotTopologyEvent waits until
            // every file name has been processed on the captured dispatcher thread.
            this.dispatcher.Invoke(() =>
            {
                foreach (string file in fileNames)
                {
                    // A null or empty name loads nothing. SetDefault clears the first device list
                    // and shows the comparison topology instead, and the loop goes on with the
                    // next name.
                    if (!string.IsNullOrEmpty(file))
                    {
                        // Each file has its own try block, so one failing file shows one error box
                        // and the remaining files are still attempted. Exception types other than
                        // the three caught here propagate out of Invoke.
                        try
                        {
                            this.topologyManager.AddFile(new LoadTopologyFromFileArgs(file, true, true));
                        }
                        catch (DorroroException p)
                        {
                            // DorroroException carries its own message for the user; the other two
                            // handled types fall back to a generic loading failed text.
                            this.messageBoxService.ShowError(Properties.Resources.Msg_ComparisonModule_LoadingFailed_Title, p.Message);
                        }
                        catch (InvalidOperationException)
                        {
                            this.messageBoxService.ShowError(Properties.Resources.Msg_ComparisonModule_LoadingFailed_Title, Properties.Resources.Msg_ComparisonModule_LoadingFailed_Message);
                        }
                        catch (TargetInvocationException)
                        {
                            this.messageBoxService.ShowError(Properties.Resources.Msg_ComparisonModule_LoadingFailed_Title, Properties.Resources.Msg_ComparisonModule_LoadingFailed_Message);
                        }
                    }
                    else
                    {
                        this.SetDefault();
                    }
                }
            });
        }

        /// <summary>
        /// Publishs the selected Topologies for a comparison.
        /// </summary>
        /// <param name="parameter">Null.</param>
        private void LoadSelectedTopologies(object parameter)
        {
            // A side with no selected topology publishes null, so subscribers still receive an
            // event for each side even when nothing is selected there.
            this.eventAggregator.GetEvent<ComparisonModelTopologyEvent>().Publish(this.ComparisonDataManager.FirstTopology != null ? this.ComparisonDataManager.FirstTopology.Topology : null);
            this.eventAggregator.GetEvent<ComparisonComparedTopologyEvent>().Publish(this.ComparisonDataManager.SecondTopology != null ? this.ComparisonDataManager.SecondTopology.Topology : null);

            this.eventAggregator.GetEvent<ShowComparisonTopologyEvent>().Publish(null);
        }

        /// <summary>
        /// Resets the first device list to an empty, read-only collection and then publishes
        /// ShowComparisonTopologyEvent with no payload, as LoadSelectedTopologies does. It is
        /// reached when LoadSnapshotTopology gets an empty file name.
        /// </summary>
        private void SetDefault()
        {
            this.ComparisonDataManager.FirstDeviceListVm.SetDeviceList(new SerializableCollection<IDevice>());
            this.ComparisonDataManager.FirstDeviceListVm.IsReadOnly = true;
            this.eventAggregator.GetEvent<ShowComparisonTopologyEvent>().Publish(null);
        }

        /// <summary>
        /// Shows the correct help text for the current view.
        /// </summary>
        /// <param name="param">Null.</param>
        private void ShowHelp(object param)
        {
            // The help page path is fixed. OnNavigatedTo calls this directly on every activation,
            // and RequestHelpEvent reaches it only while the workspace is active.
            this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(@"CoreModules\Help\ohComparisonMode.html"));
        }

        #endregion

        #region Implementation of INavigationAware

        /// <summary>
        /// Determines whether this instance can handle the navigation request.
        /// </summary>
        /// <param name="navigationContext">Context for the navigation.</param>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this existing instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        /// <summary>
        /// This method gets called after the view gets deactivated.
        /// </summary>
        /// <param name="navigationContext">Context for the navigation.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The same false flag goes to both main toolbar buttons, mirroring the true flag
            // OnNavigatedTo sends.
            bool toggle = false;

            // Disable Button in MainToolbar...
            ToggleButtonEventArgs toggleArgs = new ToggleButtonEventArgs("ToggleComparison", toggle);
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(toggleArgs);

            toggleArgs = new ToggleButtonEventArgs("ToggleNetworkAnalysis", toggle);
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(toggleArgs);

            // Freeze Monitoring for active Device...
            this.eventAggregator.GetEvent<SubscribeComparisonEvent>().Publish(false);

            // clear highlighted search results...
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());

            // On leaving, a devices update with no payload and a search event for the
            // NetworkAnalysis context are published.
            this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(null);
            this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis"));
            // Removes the handlers OnNavigatedTo registers, so snapshot loading, comparison
            // refresh, help and refresh stop reaching this view model while another view is shown.
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Unsubscribe(this.LoadSnapshotTopology);
            this.eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Unsubscribe(this.LoadSelectedTopologies);
            this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);

            this.eventAggregator.GetEvent<RefreshEvent>().Unsubscribe(this.Refresh);

            // Clear the view from the context content region...
            this.regionManager.RequestNavigate(MainWindowRegions.SearchRegion, typeof(EmptySearchBoxAreaControl).Name);

            // The two managers are unsubscribed at the very end. Their Subscribe calls in
            // OnNavigatedTo come right after the region navigation.
            this.ComparisonDataManager.Unsubscribe();
            this.comparisonOnlineTopologyManager.Unsubscribe();
        }

        /// <summary>
        /// This method gets called after the view gets activated.
        /// </summary>
        /// <param name="navigationContext">Context for the navigation.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Activation order: views go into their regions first, then the managers are
            // subscribed, the toolbar buttons enabled and the handlers registered. OnNavigatedFrom
            // undoes each of these steps.
            this.regionManager.RequestNavigate(ComparisonRegions.ComparisonRegion, typeof(ComparisonTopologyControl).Name);

            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, typeof(ComparisonToolbar).Name);
            this.regionManager.RequestNavigate(MainWindowRegions.SearchRegion, typeof(SearchBoxControl).Name);

            this.ComparisonDataManager.Subscribe();
            this.comparisonOnlineTopologyManager.Subscribe();

            bool toggle = true;

            // Enable Button in MainToolbar...
            ToggleButtonEventArgs toggleArgs = new ToggleButtonEventArgs("ToggleComparison", toggle);
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(toggleArgs);

            toggleArgs = new ToggleButtonEventArgs("ToggleNetworkAnalysis", toggle);
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(toggleArgs);

            // Freeze Monitoring for active Device...
            this.eventAggregator.GetEvent<SubscribeComparisonEvent>().Publish(true);

            // These handlers are registered on every activation and removed on every deactivation,
            // so they are live only while the workspace is shown.
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Subscribe(this.LoadSnapshotTopology);
            this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);
           
            this.eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Subscribe(this.LoadSelectedTopologies);
            this.eventAggregator.GetEvent<RefreshEvent>().Subscribe(this.Refresh);

            this.ShowHelp(null);

            // Runs last, once the managers are subscribed, so existing selections are checked
            // against the current offline snapshot list on each activation.
            this.CheckSelectedTopologies();
        }

        /// <summary>
        /// Unselects a first or second topology that is no longer among the topology manager's
        /// offline snapshots. Both sides are unselected through the model file list view model, and
        /// a null selection is left alone.
        /// </summary>
        private void CheckSelectedTopologies()
        {
            if (this.ComparisonDataManager.FirstTopology != null && !this.topologyManager.OfflineSnapshots.Contains(this.ComparisonDataManager.FirstTopology))
            {
                this.ComparisonDataManager.ModelFileListVm.UnselectFile(this.ComparisonDataManager.FirstTopology);
            }

            if (this.ComparisonDataManager.SecondTopology != null && !this.topologyManager.OfflineSnapshots.Contains(this.ComparisonDataManager.SecondTopology))
            {
                this.ComparisonDataManager.ModelFileListVm.UnselectFile(this.ComparisonDataManager.SecondTopology);
            }
        }

        #endregion
    }
}
