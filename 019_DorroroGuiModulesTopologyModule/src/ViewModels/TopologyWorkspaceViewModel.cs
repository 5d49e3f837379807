/*
 * Coordinates the online topology workspace as Prism navigates to and away from it. On arrival
 * with a network adapter selected, it marks the network analysis and topology buttons as checked
 * and subscribes to refresh and help requests. It also loads the toolbar, search box and online
 * topology control into their regions, starts topology event handling, and shows the online-mode
 * help page. Without an adapter, it only publishes an adapter check. Leaving clears the button
 * states and those subscriptions, publishes search and device update events, stops topology event
 * handling and empties the search region. Refreshes, triggered by the refresh event or an adapter
 * change, reload the online topology only when the selected adapter has a network.
 */
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Common.WpfControls.Views;
using Dorroro.Gui.Modules.TopologyModule.Views;
using Dorroro.Gui.Modules.TopologyModule.DataManagement;
using Dorroro.Domain;
using Velteza.Common.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Common.Interfaces;


namespace Dorroro.Gui.Modules.TopologyModule.ViewModels;
public class TopologyWorkspaceViewModel : ViewModelBase, INavigationAware
{
    #region Fields

    private readonly IEventAggregator eventAggregator;
    private readonly IRegionManager regionManager;
    private readonly INetworkAdaptersManager adaptersManager;

    #endregion


    #region Lifecycle

    public TopologyWorkspaceViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, INetworkAdaptersManager networkAdaptersManager, IOnlineTopologyDataManager onlineTopologyManager)
    {
        this.eventAggregator = eventAggregator;
        this.regionManager = regionManager;

        this.adaptersManager = networkAdaptersManager;

        // Layout is created once per instance, so splitter and size state last for as long as this
        // instance is reused, which IsNavigationTarget returning true allows.
        this.Layout = new TopologyWorkspaceLayoutViewModel();

        this.OnlineTopologyManager = onlineTopologyManager;

        // Subscribe to event
        this.eventAggregator.GetEvent<NetworkAdapterChangedEvent>().Subscribe(this.Refresh);
    }
    #endregion

    #region Properties

    IOnlineTopologyDataManager onlineTopologyManager;
    public IOnlineTopologyDataManager OnlineTopologyManager
    {
        get
        {
            return onlineTopologyManager;
        }
        set
        {
            onlineTopologyManager = value;
            OnPropertyChanged(nameof(OnlineTopologyManager));
        }
    }
    TopologyWorkspaceLayoutViewModel layout;
    public TopologyWorkspaceLayoutViewModel Layout
    {
        get
        {
            return layout;
        }
        set
        {
            layout = value;
            this.OnPropertyChanged(nameof(Layout));
        }
    }
    #endregion

    #region Methods

    private void Refresh(object parameter)
    {
        // && short-circuits, so SelectedAdapter is never read when no adapter is selected.
        if (this.adaptersManager.IsAdapterSelected && this.adaptersManager.SelectedAdapter.IsNetworkAvailable)
        {
            // RefreshTopologyEvent goes out only when the data manager's Refresh returns true.
            if (this.OnlineTopologyManager.Refresh())
                this.eventAggregator.GetEvent<RefreshTopologyEvent>().Publish(true);
        }
        else
        {
            // The payload is the NetworkAdapterSet method itself; if it is invoked with false, the
            // workspace region switches to SnapshotWorkspace.
            this.eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(this.NetworkAdapterSet);
        }
    }

    #endregion

    #region INavigationAware

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleNetworkAnalysis", false));
        this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleTopology", false));

        // Removes the same method groups added in OnNavigatedTo; without this, navigating back
        // would add a second subscription and each refresh or help request would be handled twice.
        this.eventAggregator.GetEvent<RefreshEvent>().Unsubscribe(this.Refresh);
        this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);

        this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
        this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis"));
        this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(null);


        this.eventAggregator.GetEvent<SubscribeTopologyEvent>().Publish(false);
        // Pairs with SubscribeEvents on arrival, so the data manager stops listening while the
        // workspace is not shown.
        this.OnlineTopologyManager.UnsubscribeEvents();

        // Replaces the search box loaded on arrival with an empty control, so it does not remain
        // for other workspaces.
        regionManager.RequestNavigate(MainWindowRegions.SearchRegion, nameof(EmptySearchBoxAreaControl));
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // With no adapter selected, nothing else runs: no buttons are checked, no subscriptions
        // are made and no views are loaded.
        if (!this.adaptersManager.IsAdapterSelected)
        {
            this.eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(this.NetworkAdapterSet);
        }
        else
        { 
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleNetworkAnalysis", true));
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleTopology", true));

            this.eventAggregator.GetEvent<RefreshEvent>().Subscribe(this.Refresh);
            this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);

            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, nameof(TopologyToolbar));
            this.regionManager.RequestNavigate(MainWindowRegions.SearchRegion, nameof(SearchBoxControl));
            this.regionManager.RequestNavigate(TopologyRegions.TopologyRegion, nameof(OnlineTopologyControl));
            this.eventAggregator.GetEvent<SubscribeTopologyEvent>().Publish(true);
            this.OnlineTopologyManager.SubscribeEvents();
            // Shows the help page at once on arrival; ShowHelp ignores its parameter.
            this.ShowHelp(null);
        }
    }

    private void NetworkAdapterSet(bool isAdapterSet)
    {
        if (!isAdapterSet)
        {
            this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "SnapshotWorkspace");
        }
    }

    private void ShowHelp(object param)
    {
        // The help page path is fixed, so every help request opens the same online-mode page.
        this.eventAggregator.GetEvent<Common.Events.NavigateHelpEvent>().Publish(new Common.Events.NavigateHelpEventArgs("CoreModules\\Help\\ohOnlineMode.html"));
    }

    #endregion
}
