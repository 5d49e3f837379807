/*
 * Shows details for the device chosen in the GUI and keeps its diagnostic buffer, power budget,
 * PROFIenergy and IO-Link data fresh while it is selected and online. Choosing a device, either
 * directly or through a keyed ChangeSelectedDeviceEvent, starts an immediate read of all four
 * sources and enables a 6-second timer that repeats those reads. The timer is shared state:
 * selection changes, the three pause events and SubscribeEvents/UnsubscribeEvents all switch it on
 * or off. Diagnostic read failures for the current device come back through the communication
 * manager's failure event and surface as DiagBufferState. SubscribeEvents and UnsubscribeEvents
 * are meant to be called as a pair.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class DeviceDetailsViewModel : ViewModelBase, INavigationAware
    {
        #region Private members

        private readonly IEventAggregator eventAggregator;
        private readonly ICommunicationManager communicationManager;
        private readonly IProfiEnergyDataManager profiEnergyDataManager;
        private readonly IIolCallDataManager ioLinkCallDataManager;
        private IDevice selectedDevice;
        private IPort selectedPort;
        private bool isAllExpanded;
        private bool isImDataInDetailVisible;
        private bool isDeviceSelected;
        private bool isReadOnly;
        private bool isMoreThanOneDeviceSelected;
        private FailureType diagBufferState;
        private ObservableCollection<IDevice> selectedDevices;
        /// <summary>
        /// Timer with a 6000 ms interval; System.Timers.Timer repeats by default, so while enabled
        /// it fires DiagBufferUpdateTimer_Elapsed every 6 seconds.
        /// </summary>
        private readonly System.Timers.Timer diagBufferUpdateTimer;
        private bool isDeviceDetailExpanded;

        #endregion Private members

        #region Constructor

        public DeviceDetailsViewModel(IEventAggregator eventAggregator, ICommunicationManager communicationManager, IProfiEnergyDataManager profiEnergyDataManager, IIolCallDataManager ioLinkCallDataManager)
        {
            this.eventAggregator = eventAggregator;
            this.communicationManager = communicationManager;
            this.profiEnergyDataManager = profiEnergyDataManager;
            this.ioLinkCallDataManager = ioLinkCallDataManager;
            this.diagBufferUpdateTimer = new System.Timers.Timer(6000);
            this.diagBufferUpdateTimer.Elapsed += this.DiagBufferUpdateTimer_Elapsed;
            this.communicationManager.CommunicationFailure += this.CommunicationManager_CommunicationFailure;
            // Each of the three events pauses the periodic reads while its payload is true and
            // re-enables the timer when it is false, whatever the current selection is.
            this.eventAggregator.GetEvent<IoTestEvent>().Subscribe(p => this.diagBufferUpdateTimer.Enabled = !p);
            this.eventAggregator.GetEvent<ProfiEnergyModuleEvent>().Subscribe(p => this.diagBufferUpdateTimer.Enabled = !p);
            this.eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Subscribe(p => this.diagBufferUpdateTimer.Enabled = !p);
        }

        #endregion Constructor

        #region Properties

        public bool IsAllExpanded
        {
            get { return this.isAllExpanded; }
            set { this.isAllExpanded = value; OnPropertyChanged("IsAllExpanded"); }
        }

        public bool IsDeviceDetailExpanded
        {
            get { return this.isDeviceDetailExpanded; }
            set { this.isDeviceDetailExpanded = value; OnPropertyChanged("IsDeviceDetailExpanded"); }
        }

        public bool IsImDataInDetailVisible
        {
            get { return this.isImDataInDetailVisible; }
            set { this.isImDataInDetailVisible = value; OnPropertyChanged("IsImDataInDetailVisible"); }
        }

        public bool IsDeviceSelected
        {
            get { return this.isDeviceSelected; }
            set { this.isDeviceSelected = value; OnPropertyChanged("IsDeviceSelected"); }
        }

        public bool IsMoreThanOneDeviceSelected
        {
            get { return this.isMoreThanOneDeviceSelected; }
            set { this.isMoreThanOneDeviceSelected = value; OnPropertyChanged("IsMoreThanOneDeviceSelected"); }
        }

        /// <summary>
        /// The setter updates IsDeviceSelected before it starts the reads and refreshes the I&amp;M
        /// visibility, because UpdateImRecordStatus checks IsDeviceSelected rather than the field.
        /// </summary>
        public IDevice SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }
            set
            {
                this.selectedDevice = value;
                this.IsDeviceSelected = selectedDevice != null;
                this.StartDiagBufferUpdate();
                this.UpdateImRecordStatus();
                OnPropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// IsMoreThanOneDeviceSelected follows the count: null or one device gives false, two or
        /// more give true.
        /// </summary>
        public ObservableCollection<IDevice> SelectedDevices
        {
            get
            {
                return this.selectedDevices;
            }
            set
            {
                this.selectedDevices = value;
                this.IsMoreThanOneDeviceSelected = selectedDevices != null && selectedDevices.Count > 1;
                OnPropertyChanged("SelectedDevices");
            }
        }

        /// <summary>
        /// Assigning a non-null port also publishes it so the topology view can highlight it;
        /// assigning null publishes nothing.
        /// </summary>
        public IPort SelectedPort
        {
            get { return this.selectedPort; }
            set
            {
                this.selectedPort = value;
                this.HighlightPort();
                OnPropertyChanged("SelectedPort");
            }
        }

        /// <summary>
        /// Reset to None each time reads start, then overwritten by
        /// CommunicationManager_CommunicationFailure when a diagnostic-buffer read for the current
        /// device fails.
        /// </summary>
        public FailureType DiagBufferState
        {
            get { return this.diagBufferState; }
            set { this.diagBufferState = value; OnPropertyChanged("DiagBufferState"); }
        }

        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set { this.isReadOnly = value; OnPropertyChanged("IsReadOnly"); }
        }

        /// <summary>
        /// Routing key for ChangeSelectedDeviceEvent; when it is null or empty the instance never
        /// subscribes and its selection only changes by direct assignment.
        /// </summary>
        public string DeviceDetailsKey { get; set; }

        #endregion Properties

        #region Methods

        public void ShowIOCheck(IDevice selectedDevice)
        {
            this.eventAggregator.GetEvent<ShowIoCheckEvent>().Publish(selectedDevice);
        }

        /// <summary>
        /// Restarts the reads for the current selection and, when a key is set, listens for keyed
        /// selection changes. UnsubscribeEvents undoes both, so the two calls should be balanced.
        /// </summary>
        public void SubscribeEvents()
        {
            this.StartDiagBufferUpdate();

            if (!string.IsNullOrEmpty(this.DeviceDetailsKey))
            {
                this.eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Subscribe(this.ChangeSelectedDevice);
            }
        }

        public void UnsubscribeEvents()
        {
            this.StopDiagBufferUpdate();

            if (!string.IsNullOrEmpty(this.DeviceDetailsKey))
            {
                this.eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Unsubscribe(this.ChangeSelectedDevice);
            }
        }

        /// <summary>
        /// Requests a module's I&amp;M record only once per module: it is skipped while the module
        /// already holds an IMRecord, and also when the device is offline or nothing is selected.
        /// </summary>
        public void LoadModuleIm(IModule module)
        {
            IDevice device = this.SelectedDevice;

            if (module != null && device != null && device.IsOnline && module.IMRecord == null)
            {
                this.communicationManager.GetModuleImRecord(new CommunicationTicket(), this.SelectedDevice, module);
            }
        }

        /// <summary>
        /// With an online device, the stale failure state is cleared and every source is read once
        /// right away rather than after the first 6-second tick. The timer is then enabled. An
        /// offline or missing device stops the timer instead.
        /// </summary>
        private void StartDiagBufferUpdate()
        {
            if (this.SelectedDevice != null && this.SelectedDevice.IsOnline)
            {
                this.DiagBufferState = FailureType.None;
                this.ReadDiagnosticBuffer();
                this.ReadPowerBudget();
                this.diagBufferUpdateTimer.Enabled = true;
                this.ReadProfiEnergyData();
                this.ReadIoLinkData();
            }
            else
            {
                this.diagBufferUpdateTimer.Enabled = false;
            }
        }

        private void StopDiagBufferUpdate()
        {
            this.diagBufferUpdateTimer.Enabled = false;
        }

        private void ReadPowerBudget()
        {
            IDevice device = this.SelectedDevice;
            if (device != null)
            {
                this.communicationManager.GetDevicePdPortFoDataRealRecord(new CommunicationTicket(), device);
            }
        }

        private void ReadDiagnosticBuffer()
        {
            IDevice device = this.SelectedDevice;
            if (device != null)
            {
                this.communicationManager.GetDeviceDiagnosticBuffer(new CommunicationTicket(), device);
            }
        }

        private void ReadIoLinkData()
        {
            IDevice device = this.SelectedDevice;
            if (device != null)
            {
                this.ioLinkCallDataManager.ReadData(device);
            }
        }

        private void ReadProfiEnergyData()
        {
            IDevice device = this.SelectedDevice;
            if (device != null)
            {
                this.profiEnergyDataManager.ReadData(device);
            }
        }

        /// <summary>
        /// Only events whose key matches DeviceDetailsKey, ignoring case, are applied. The single
        /// device is set before the collection, so the reads have already started when
        /// SelectedDevices changes.
        /// </summary>
        private void ChangeSelectedDevice(ChangeSelectedDeviceEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.Key) && args.Key.Equals(this.DeviceDetailsKey, StringComparison.InvariantCultureIgnoreCase))
            {
                this.SelectedDevice = args.SelectedDevice;
                this.SelectedDevices = args.SelectedDevices;
            }
        }

        /// <summary>
        /// The I&amp;M section is shown when the device reports I&amp;M support (IMSupported
        /// greater than 0) or its record holds any text. With no device selected, the flag keeps
        /// its previous value.
        /// </summary>
        private void UpdateImRecordStatus()
        {
            if (this.IsDeviceSelected)
            {
                if (this.SelectedDevice.IMRecord.IMSupported > 0 || this.ImRecordContainsData(this.selectedDevice.IMRecord))
                {
                    this.IsImDataInDetailVisible = true;
                }
                else
                {
                    this.IsImDataInDetailVisible = false;
                }
            }
        }

        /// <summary>
        /// Reflects over the public properties of IMData; a property that is not a string yields
        /// null through the "as" cast and counts as empty. For example, one non-empty string
        /// property is enough to return true.
        /// </summary>
        private bool ImRecordContainsData(IMData iMData)
        {
            var properties = typeof(IMData).GetProperties();
            bool containsData = false;
            foreach (var property in properties)
            {
                if (!string.IsNullOrEmpty(property.GetValue(iMData) as string))
                {
                    containsData = true;
                }
            }

            return containsData;
        }

        /// <summary>
        /// While IsReadOnly is true the periodic reads are skipped but the timer keeps running. The
        /// initial reads in StartDiagBufferUpdate do not check this flag.
        /// </summary>
        private void DiagBufferUpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!this.IsReadOnly)
            {
                this.ReadDiagnosticBuffer();
                this.ReadPowerBudget();
                this.ReadProfiEnergyData();
                this.ReadIoLinkData();
            }
        }

        /// <summary>
        /// Only diagnostic-buffer read failures for the object currently selected, compared by
        /// reference, change DiagBufferState; failures of other operations or devices are ignored.
        /// </summary>
        private void CommunicationManager_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            if (e.OperationType == Operation.POIReadDiagnosticBuffer && e.Device == this.SelectedDevice)
            {
                DiagBufferState = e.TypeOfFailure;
            }
        }

        private void HighlightPort()
        {
            if (this.SelectedPort != null)
            {
                this.eventAggregator.GetEvent<HighlightPortInTopologyEvent>().Publish(this.SelectedPort);
            }
        }

        #region INavigationAware

        /// <summary>
        /// Returning true lets Prism reuse this same instance for every navigation request to its
        /// view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            
        }

        #endregion INavigationAware
        #endregion Methods
    }
}
