/*
 * Shows the network scanner's connection state in a status indicator and lets the user open the
 * network adapter selection page. Status and IsConnected read the scanner every time they are
 * read, so the view model only raises change notifications. It does so once in the constructor and
 * again each time the scanner raises StatusChanged, marshalled onto the creating thread's
 * dispatcher. The selector command navigates three regions to the settings page and listens for
 * one SetNetworkAdapterEvent. When that event reports an adapter was set, the workspace and
 * toolbar journals step back to the previous views.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using System;
    using System.Windows.Input;
    using Prism.Events;
    using Prism.Regions;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Regions;
    using Velteza.UI.Common.Commands;

    public class IoCheckConnectionIndicatorViewModel : Velteza.Common.ViewModels.ViewModelBase
    {
        #region Members

        private readonly Dorroro.Common.Interfaces.INetworkScannerManager networkScanner;
        private readonly IRegionManager regionManager;
        private ModulesInterop.IIoCheckerStateManager stateManager;

        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Captured from the constructing thread, so the view model must be built on the UI thread
        /// for StatusChanged handling to reach it.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private RelayCommand showNetworkAdaptersSelector;

        #endregion Members

        #region Constructors

        public IoCheckConnectionIndicatorViewModel(Dorroro.Common.Interfaces.INetworkScannerManager networkScanner, IRegionManager regionManager, IEventAggregator eventAggregator, ModulesInterop.IIoCheckerStateManager ioCheckerStateManager)
        {
            this.networkScanner = networkScanner;
            this.regionManager = regionManager;
            this.StateManager = ioCheckerStateManager;

            this.eventAggregator = eventAggregator;
            this.dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // Notifies once at construction so bindings read the scanner's current state before
            // any StatusChanged arrives.
            this.RefreshStatus();
            
            // Weak subscription looked up by event name: the scanner does not keep this view model
            // alive, and the string must match the event declared on INetworkScannerManager.
            System.Windows.WeakEventManager<Dorroro.Common.Interfaces.INetworkScannerManager, Dorroro.Common.Events.DorroroStatusChangeEventArgs>.AddHandler(this.networkScanner, "StatusChanged", new System.EventHandler<Dorroro.Common.Events.DorroroStatusChangeEventArgs>(this.NetworkScanner_StatusChanged));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// No backing field; a change only reaches bindings when RefreshStatus raises its
        /// notification.
        /// </summary>
        public bool IsConnected => this.networkScanner.IsScanning;

        public ModulesInterop.IIoCheckerStateManager StateManager
        {
            get { return this.stateManager; }
            set
            {
                this.stateManager = value;
                this.OnPropertyChanged("StateManager");
            }
        }

        public Dorroro.Domain.DorroroState Status => this.networkScanner.ScannerStatus;

        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand ShowNetworkAdapterSelector => this.showNetworkAdaptersSelector ?? (this.showNetworkAdaptersSelector = new RelayCommand(obj => { this.ShowNetworkAdaptersSelectorView(); }));

        #endregion Properties

        #region Event handler

        private void NetworkScanner_StatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // Invoke is synchronous: the scanner's raising thread waits until the notifications
            // have run on the UI thread.
            this.dispatcher.Invoke(new Action(() => { this.RefreshStatus(); }));
        }

        #endregion Event handler

        #region Methods

        private void RefreshStatus()
        {
            this.OnPropertyChanged("Status");
            this.OnPropertyChanged("IsConnected");
        }

        private void ShowNetworkAdaptersSelectorView()
        {
            // These navigations add journal entries to the toolbar and workspace regions, which
            // NetworkAdapterSet later steps back through.
            this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "SettingsNavigationBarView");
            this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "SettingsWorkspaceView");
            this.regionManager.RequestNavigate("SettingsSectionRegion", "NetworkAdapterSelector");

            // Removing before adding keeps exactly one subscription however often the command
            // runs; otherwise NetworkAdapterSet would run once per click.
            this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.SetNetworkAdapterEvent>().Unsubscribe(this.NetworkAdapterSet);
            this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.SetNetworkAdapterEvent>().Subscribe(this.NetworkAdapterSet);
        }

        private void NetworkAdapterSet(bool isAdapterSet)
        {
            // One-shot handler: it removes itself on the first event, whether the payload is true
            // or false.
            this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.SetNetworkAdapterEvent>().Unsubscribe(this.NetworkAdapterSet);
            if (isAdapterSet)
            {
                // Undoes the workspace and toolbar navigations made by
                // ShowNetworkAdaptersSelectorView; on false the user stays on the settings page.
                this.regionManager.Regions[MainWindowRegions.WorkspaceRegion].NavigationService.Journal.GoBack();
                this.regionManager.Regions[MainWindowRegions.NavigationToolbarRegion].NavigationService.Journal.GoBack();
            }
        }

        #endregion Methods
    }
}
