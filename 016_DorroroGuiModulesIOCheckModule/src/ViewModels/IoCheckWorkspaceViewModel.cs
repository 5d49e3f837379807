/*
 * Runs the IO check workspace. It takes a device from SendDeviceToIoCheckEvent or the LoadIOCheck
 * command and checks whether an IO check can run on it. If not, it asks the user and sends them to
 * the GSDML manager or to device configuration. A device that passes goes to the IO check manager;
 * when initialization calls back and the view is still active, the state becomes Init and the
 * regions switch to the IO check control. OnNavigatedTo and OnNavigatedFrom switch the toggle
 * buttons, help subscription, IO check subscription event, diagnostic buffer and state on and off.
 * Each State change republishes the matching help page.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using System;
    using System.ComponentModel;
    using Prism.Events;
    using Prism.Regions;
    using Dorroro.Common.Events;
    using Dorroro.Common.Interfaces;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.Events;
    using Dorroro.Gui.Common.Events.IOCheck;
    using Dorroro.Gui.Common.Regions;
    using Dorroro.IoCheckerApplication;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Services;
    using System.Windows;
    using System.Windows.Threading;

    public partial class IoCheckWorkspaceViewModel : Velteza.Common.ViewModels.ViewModelBase, Prism.Regions.INavigationAware
    {
        #region Members

        /// <summary>
        /// Used only to check that an online topology exists before device indication is stopped.
        /// </summary>
        private readonly ITopologyManager topologyManager;

        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly Velteza.Scanner.Common.Interfaces.INetworkAdaptersManager adaptersManager;
        private ModulesInterop.IIoCheckerStateManager stateManager;
        private IDevice selectedDevice;
        private RelayCommand loadIOCheckCommand;
        private readonly IMessageBoxService messageBoxService;
        private IIoCheckManager ioCheckManager;
        private Dorroro.EventLogging.IEventLogger eventLogger;
        private IDeviceIndicationManager deviceIndicationManager;
        private string waitingText;
        /// <summary>
        /// True from OnNavigatedTo until OnNavigatedFrom. It stops an initialization callback that
        /// arrives after the user leaves from navigating back into the IO check.
        /// </summary>
        private bool isActiveView;

        #endregion Members

        #region Constructors

        public IoCheckWorkspaceViewModel(ITopologyManager topologyManager,
                                         IEventAggregator eventAggregator,
                                         IRegionManager regionManager,
                                         Velteza.Scanner.Common.Interfaces.INetworkAdaptersManager networkAdaptersManager,
                                         ModulesInterop.IIoCheckerStateManager ioCheckerStateManager,
                                         IMessageBoxService messageBoxService,
                                         IIoCheckManager ioCheckManager,
                                         Dorroro.EventLogging.IEventLogger eventLogger,
                                         IDeviceIndicationManager deviceIndicationManager)
        {
            this.topologyManager = topologyManager;
            this.eventAggregator = eventAggregator;
            this.adaptersManager = networkAdaptersManager;
            // Stored before Initialize runs, because Initialize casts it to
            // INotifyPropertyChanged.
            this.stateManager = ioCheckerStateManager;
            this.messageBoxService = messageBoxService;
            this.regionManager = regionManager;
            this.IoCheckManager = ioCheckManager;
            this.eventLogger = eventLogger;
            this.deviceIndicationManager = deviceIndicationManager;
            this.Initialize();
        }

        #endregion Constructors

        #region Properties

        public ModulesInterop.IIoCheckerStateManager StateManager
        {
            get { return this.stateManager; }
            set
            {
                this.stateManager = value;
                this.OnPropertyChanged("StateManager");
            }
        }

        public RelayCommand LoadIOCheckCommand
        {
            get { return this.loadIOCheckCommand; }
            set
            {
                this.loadIOCheckCommand = value;
                this.OnPropertyChanged("LoadIOCheckCommand");
            }
        }

        public IDevice SelectedDevice
        {
            get { return this.selectedDevice; }
            set
            {
                this.selectedDevice = value;
                this.OnPropertyChanged("SelectedDevice");
            }
        }

        public string WaitingText
        {
            get { return this.waitingText; }
            set
            {
                this.waitingText = value;
                this.OnPropertyChanged("WaitingText");
            }
        }

        public IIoCheckManager IoCheckManager
        {
            get { return this.ioCheckManager; }
            set
            {
                this.ioCheckManager = value;
                this.OnPropertyChanged("IoCheckManager");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called once from the constructor. It creates the command, weakly watches the state
        /// manager so State changes drive the help page, and subscribes to devices sent from the
        /// topology. The cast throws InvalidCastException if the state manager does not implement
        /// INotifyPropertyChanged.
        /// </summary>
        private void Initialize()
        {
            this.LoadIOCheckCommand = new RelayCommand(LoadIOCheck);

            // subscribe to PropertyChanged
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)this.StateManager, "PropertyChanged", this.StateManager_PropertyChanged);

            this.SubscribeEvents();
        }

        private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "State"; every other property change is ignored.
            if (e.PropertyName == nameof(StateManager.State))
            {
                // ShowHelp ignores its argument; it takes one only to match the RequestHelpEvent
                // handler shape.
                this.ShowHelp(null);
            }
        }

        private void SubscribeEvents()
        {
            // The strong, publisher-thread subscription is never removed in OnNavigatedFrom.
            // Devices sent while the view is inactive are still checked and initialized, but
            // OnInitSuccess then skips navigation because isActiveView is false.
            this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.Topology.SendDeviceToIoCheckEvent>().Subscribe(this.LoadIOCheck, ThreadOption.PublisherThread, true);
        }

        private void ConfigureDevice(IDevice device)
        {
            string caption = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_MissingConfigurationTitle;
            string body = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_MissingConfigurationMsg;

            // Only Yes publishes the configure request; any other answer leaves everything
            // unchanged.
            if (this.messageBoxService.ShowQuestion(caption, body) == MessageBoxResult.Yes)
            {
                // The cast throws InvalidCastException if the device does not implement
                // IPnInterfaceBase.
                this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.Topology.ConfigureDeviceEvent>().Publish((IPnInterfaceBase)device);
            }
        }

        private void ResolveDeviceProblem(IDevice device)
        {
            string caption = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_DeviceProblemTitle;
            string body = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_DeviceProblemMsg;

            if (this.messageBoxService.ShowQuestion(caption, body) == MessageBoxResult.Yes)
            {
                // Publishes the same event as ConfigureDevice; only the question text differs.
                this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.Topology.ConfigureDeviceEvent>().Publish((IPnInterfaceBase)device);
            }
        }

        private void LoadGsdmlFile()
        {
            var captions = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_MissingGsdmlFileTitle;
            var body = Properties.Resources.Msg_IOCheckModule_ViewModels_IoCheckWorkspace_MissingGsdmlFileMsg;
            // Only a Yes answer leads to the settings page.
            if (this.messageBoxService.ShowQuestion(captions, body) == MessageBoxResult.Yes)
            {
                
                this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "SettingsNavigationBarView");
                // The callback runs after the workspace navigation finishes, ignoring its result,
                // so the GSDML section is requested only once the settings workspace view has been
                // navigated.
                this.regionManager.RequestNavigate("WorkspaceRegion", "SettingsWorkspaceView", r => this.ShowGsdmlManager());                
            }
        }

        /// <summary>
        /// Takes a device sent to the IO check: without its GSDML file the user is offered the GSDML
        /// manager, without a valid IP address the configuration of the device, and a device its
        /// checker refuses the configuration too; any other device starts the IO check.
        /// </summary>
        private void LoadIOCheck(object parameter)
        {
            // Any other parameter type, or null, is silently ignored.
            var device = parameter as IDevice;
            if (device == null)
            {
                return;
            }

            // The checks run in this order and the first failure wins: a device with neither a
            // GSDML file nor communication only gets the GSDML prompt.
            if (!device.IsGSDMLAvailable)
            {
                this.LoadGsdmlFile();
            }
            else if (!device.IsCommunicationPossible)
            {
                this.ConfigureDevice(device);
            }
            else if (this.ioCheckManager.CanInitializeIoCheck(device).IsFailure)
            {
                // CanInitializeIoCheck is asked only after both device checks pass; its failure
                // details are not shown, only the generic question.
                this.ResolveDeviceProblem(device);
            }
            else
            {
                this.StartIoCheck(device);
            }
        }

        private void StartIoCheck(IDevice device)
        {
            // The waiting text and selected device are set before initialization so the view shows
            // them while the manager works; they keep their values whatever the outcome.
            this.WaitingText = Properties.Resources.Msg_IOCheckModule_Views_DeviceSelectionList_PleaseWait;
            this.SelectedDevice = device;

            // Only a success callback is passed; the callback may come later than this call
            // returns.
            this.ioCheckManager.InitializeIoCheck(device, this.OnInitSuccess);
        }

        private void OnInitSuccess()
        {
            if (this.isActiveView)
            {
                // Setting State first makes StateManager_PropertyChanged republish help for the IO
                // test before the regions switch.
                this.stateManager.State = ModulesInterop.IOCheckState.Init;
                this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");
                this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
                this.regionManager.RequestNavigate("IOCheckRegion", "IoCheckControl");
            }
        }

        private void ShowGsdmlManager()
        {
            this.regionManager.RequestNavigate("SettingsSectionRegion", "SettingsGsdmlManagerSectionView");
        }

        private void StopIndicateDevices()
        {
            // Device indication is stopped only when an online topology exists.
            if (this.topologyManager.OnlineTopology != null)
            {
                this.deviceIndicationManager.StopIndicateDevices();
            }
        }

        #endregion Methods

        #region INavigationAware Members

        /// <summary>
        /// Returning true lets Prism reuse this instance on every navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Cleared first, so an initialization callback arriving from now on does not navigate.
            this.isActiveView = false;
            this.eventAggregator.GetEvent<IoTestEvent>().Publish(false);
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new Dorroro.Gui.Common.Controls.ToggleButtonEventArgs("ToggleIOCheck", false));
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new Dorroro.Gui.Common.Controls.ToggleButtonEventArgs("ToggleIoCheckButton", false));
            // Returns the indicator region to the connection indicator.
            this.regionManager.RequestNavigate(MainWindowRegions.IndicatorRegion, "ConnectionIndicatorView");
            this.StopIndicateDevices();
            // Pairs with the Subscribe in OnNavigatedTo, so help requests are ignored while the
            // view is inactive.
            this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);
            this.eventAggregator.GetEvent<Common.Events.IOCheck.SubscribeIoCheckEvent>().Publish(false);
            // The State change still triggers ShowHelp through the PropertyChanged handler, even
            // though RequestHelpEvent is now unsubscribed.
            this.StateManager.State = ModulesInterop.IOCheckState.DeviceSelection;
            this.ioCheckManager.SetDiagBufferState(false);
            // The event log is cleared each time the user leaves the workspace.
            this.eventLogger.ClearEvents();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.eventAggregator.GetEvent<IoTestEvent>().Publish(true);
            this.isActiveView = true;
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new Dorroro.Gui.Common.Controls.ToggleButtonEventArgs("ToggleIOCheck", true));
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new Dorroro.Gui.Common.Controls.ToggleButtonEventArgs("ToggleIoCheckButton", true));
            // Subscribed on each entry and removed on each exit, so one entry and exit pair leaves
            // no extra subscription.
            this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
            this.regionManager.RequestNavigate("IOCheckRegion", "DeviceSelectionList");
            // ShowHelp is also called explicitly next, so help is shown even when State was
            // already DeviceSelection.
            this.StateManager.State = ModulesInterop.IOCheckState.DeviceSelection;
            this.ShowHelp(null);
            this.eventAggregator.GetEvent<Common.Events.IOCheck.SubscribeIoCheckEvent>().Publish(true);
            this.ioCheckManager.SetDiagBufferState(true);

            // With no adapter selected, the check is delegated through CheckNetworkAdapterEvent,
            // handing over NetworkAdapterSet as the callback.
            if (!this.adaptersManager.IsAdapterSelected)
            {
                this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.CheckNetworkAdapterEvent>().Publish(this.NetworkAdapterSet);
            }
        }

        private void NetworkAdapterSet(bool isAdapterSet)
        {
            // False leaves the module for the about workspace and basic toolbar; true keeps the
            // user here.
            if (!isAdapterSet)
            {
                this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "AboutDorroroWorkspace");
                this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "BasicToolbarView");
            }
        }

        /// <summary>
        /// Maps the state to a help page. DeviceSelection gives ohDeviceSelectionMode.html. Init,
        /// Iotestmodecard, BlinkCardOnNotOperational and any other state give ohIOTestMode.html.
        /// </summary>
        private void ShowHelp(object param)
        {
            string nav;

            switch (this.StateManager.State)
            {
                case ModulesInterop.IOCheckState.DeviceSelection:
                    nav = "CoreModules\\Help\\ohDeviceSelectionMode.html";
                    break;
                case ModulesInterop.IOCheckState.Init:
                case ModulesInterop.IOCheckState.Iotestmodecard:
                case ModulesInterop.IOCheckState.BlinkCardOnNotOperational:
                    nav = "CoreModules\\Help\\ohIOTestMode.html";
                    break;
                default:
                    nav = "CoreModules\\Help\\ohIOTestMode.html";
                    break;
            }

            // Publishes the relative help path for NavigateHelpEvent subscribers to display.
            this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(nav));
        }

        #endregion INavigationAware Members
    }
}
