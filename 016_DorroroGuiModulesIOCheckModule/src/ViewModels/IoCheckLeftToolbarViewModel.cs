/*
 * Backs the IO check toolbar's buttons, where each command publishes a Prism event and leaves the
 * real work to its subscribers. Start, apply, cancel and refresh first bump a usage statistics
 * counter; stop records nothing. Start and stop publish a null payload. Apply and cancel share
 * ApplyParametersEvent and differ only by the true or false payload. Refresh publishes
 * RefreshEvent with false. The state manager and IO check manager are exposed as notifying
 * properties so the view can bind to them.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using Prism.Events;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Events.IOCheck;
    using Dorroro.IoCheckerApplication;
    using Velteza.UI.Common.Commands;
    using System.Windows.Input;

    public class IoCheckLeftToolbarViewModel : Velteza.Common.ViewModels.ViewModelBase
    {
        #region Members

        private readonly IEventAggregator eventAggregator;

        private readonly Dorroro.Common.Interfaces.INetworkScannerManager scannerManager;
        private ModulesInterop.IIoCheckerStateManager stateManager;
        private readonly Dorroro.Common.Interfaces.IStatisticsManager statisticsManager;
        private RelayCommand startIoCheckCommand;
        private RelayCommand stopIoCheckCommand;
        private RelayCommand applyParametersCommand;
        private RelayCommand cancelParameterLoadingCommand;
        private RelayCommand refreshCommand;
        /// <summary>
        /// Only exposed through the IoCheckManager property for binding; none of the commands call
        /// it.
        /// </summary>
        private IIoCheckManager ioCheckManager;

        #endregion Members

        #region Constructors

        /// <summary>
        /// The state manager and IO check manager go through their property setters, so
        /// PropertyChanged is raised already during construction.
        /// </summary>
        public IoCheckLeftToolbarViewModel(IEventAggregator eventAggregator,
                                           ModulesInterop.IIoCheckerStateManager stateManager,
                                           IIoCheckManager ioCheckManager,
                                           Dorroro.Common.Interfaces.INetworkScannerManager scannerManager,
                                           Dorroro.Common.Interfaces.IStatisticsManager statisticsManager)
        {
            this.scannerManager = scannerManager;
            this.eventAggregator = eventAggregator;
            this.StateManager = stateManager;
            this.IoCheckManager = ioCheckManager;
            this.scannerManager = scannerManager;
            this.statisticsManager = statisticsManager;            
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

        public IIoCheckManager IoCheckManager
        {
            get { return this.ioCheckManager; }
            set
            {
                this.ioCheckManager = value;
                this.OnPropertyChanged("IoCheckManager");
            }
        }

        /// <summary>
        /// Each command is created on first read and cached, so the view always binds the same
        /// instance.
        /// </summary>
        public ICommand StartIoCheckCommand
        {
            get
            {
                this.startIoCheckCommand = this.startIoCheckCommand ?? new RelayCommand(p => { this.StartIoCheck(); });
                return this.startIoCheckCommand;
            }
        }

        public ICommand StopIoCheckCommand
        {
            get
            {
                this.stopIoCheckCommand = this.stopIoCheckCommand ?? new RelayCommand(p => { this.StopIoCheck(); });
                return this.stopIoCheckCommand;
            }
        }

        public ICommand ApplyParametersCommand
        {
            get
            {
                this.applyParametersCommand = this.applyParametersCommand ?? new RelayCommand(p => { this.ApplyParameters(); });
                return this.applyParametersCommand;
            }
        }

        public ICommand CancelParameterLoadingCommand
        {
            get
            {
                this.cancelParameterLoadingCommand = this.cancelParameterLoadingCommand ?? new RelayCommand(p => { this.CancelParameterLoading(); });
                return this.cancelParameterLoadingCommand;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                this.refreshCommand = this.refreshCommand ?? new RelayCommand(p => { this.Refresh(); });
                return this.refreshCommand;
            }
        }

        #endregion Properties

        #region Methods

        private void StartIoCheck()
        {
            // The counter is bumped before publishing, so it counts clicks whether or not any
            // subscriber acts on them.
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_ToolBar_StartForceMonitor");
            
            // Null payload: subscribers react to the event itself, not to data.
            this.eventAggregator.GetEvent<StartIoCheckEvent>().Publish(null);

        }

        private void StopIoCheck()
        {
            // Unlike the other commands, stopping records no statistic.
            this.eventAggregator.GetEvent<StopIoCheckEvent>().Publish(null);
        }

        private void ApplyParameters()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_ToolBar_ApplyParameters");

            // True tells ApplyParametersEvent subscribers to apply the parameters.
            this.eventAggregator.GetEvent<ApplyParametersEvent>().Publish(true);
        }

        private void CancelParameterLoading()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_ToolBar_CancelParameters");

            // Same event as ApplyParameters but with false, so subscribers must branch on the
            // payload to tell cancel from apply.
            this.eventAggregator.GetEvent<ApplyParametersEvent>().Publish(false);
        }     
        
        private void Refresh()
        {
            // The counter key is filed under device selection even though the command lives on
            // this toolbar.
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_DeviceSelection_Refresh");

            // The false payload's meaning is left to RefreshEvent subscribers.
            this.eventAggregator.GetEvent<Common.Events.RefreshEvent>().Publish(false);
        }
        #endregion Methods
    }
}
