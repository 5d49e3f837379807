/*
 * Backs the IO check navigation toolbar with two commands, each of which records a usage statistic
 * first. The device selection command publishes SelectDeviceEvent and leaves the rest to
 * subscribers. The show selection command returns the module to device selection: it navigates the
 * top toolbar and the IO check region, then sets the injected state manager to DeviceSelection.
 * Initialize creates both commands during construction, and their setters raise PropertyChanged.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using Prism.Events;
    using Prism.Regions;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Events.IOCheck;
    using Dorroro.Gui.Common.Regions;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Localization;

    public class IoCheckToolbarViewModel : Velteza.Common.ViewModels.ViewModelBase
    {
        #region Members

        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        private readonly Dorroro.Common.Interfaces.IStatisticsManager statisticsManager;
        private ModulesInterop.IIoCheckerStateManager stateManager;
        private RelayCommand selectDeviceCommand;
        private RelayCommand showSelectionCommand;

        #endregion Members

        #region Constructors

        public IoCheckToolbarViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, ModulesInterop.IIoCheckerStateManager stateManager, Dorroro.Common.Interfaces.IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            this.StateManager = stateManager;
            this.Initialize();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Settable and notifying, so assigning a new command updates any existing binding.
        /// </summary>
        public RelayCommand SelectDeviceCommand
        {
            get
            {
                return this.selectDeviceCommand;
            }

            set
            {
                this.selectDeviceCommand = value;
                this.OnPropertyChanged("SelectDeviceCommand");
            }
        }

        public RelayCommand ShowSelectionCommand
        {
            get
            {
                return this.showSelectionCommand;
            }

            set
            {
                this.showSelectionCommand = value;
                this.OnPropertyChanged("ShowSelectionCommand");
            }
        }

        public ModulesInterop.IIoCheckerStateManager StateManager
        {
            get { return this.stateManager; }
            set
            {
                this.stateManager = value;
                this.OnPropertyChanged("StateManager");
            }
        }

        #endregion Properties

        #region Methods

        private void Initialize()
        {
            // Created once at construction; both lambdas ignore the command parameter.
            this.SelectDeviceCommand = new RelayCommand(p => this.SelectDevice());
            this.ShowSelectionCommand = new RelayCommand(p => this.ShowSelection());
        }

        private void SelectDevice()
        {
            this.statisticsManager.IncrementStatisticsRecord("IO_MainNavigationBar_IoTest");

            // Null payload: subscribers act on the event alone.
            this.eventAggregator.GetEvent<Dorroro.Gui.Common.Events.IOCheck.SelectDeviceEvent>().Publish(null);
        }
        
        private void ShowSelection()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_NavigationBar_DeviceSelection");
            
            // Both requests target TopToolbarRegion, so the later request decides which view is
            // left showing there.
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckToolbar");
            
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");

            // The device list replaces whatever the IO check region showed, for example the IO
            // check control.
            this.regionManager.RequestNavigate("IOCheckRegion", "DeviceSelectionList");

            // The state is set after navigating. IoCheckWorkspaceViewModel watches State to choose
            // its help page.
            this.stateManager.State = ModulesInterop.IOCheckState.DeviceSelection;
        }

        #endregion Methods
    }
}
