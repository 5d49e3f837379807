/*
 * Backs a device details view by keeping the selected device, port and selection flags for
 * binding. While an online device that cannot be a controller is selected, it reads that device's
 * diagnostic buffer, power budget, PROFIenergy and IO-Link data right away and then again each
 * time a six-second timer fires. Selection arrives either by setting SelectedDevice directly or,
 * once DeviceDetailsKey is set and SubscribeEvents has run, through a ChangeSelectedDeviceEvent
 * whose key matches. Event aggregator messages set flags that suppress all reads or only the
 * PROFIenergy and IO-Link reads. Diagnostic buffer failures reported for the selected device show
 * up in DiagBufferState, and UnsubscribeEvents stops the timer and drops the selection
 * subscription that SubscribeEvents set up.
 */
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Prism.Events;
using Prism.Regions;
using Velteza.Common.Interfaces;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Timers;
using System.Windows.Input;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    /// <summary>
    /// Because it implements INavigationAware and IsNavigationTarget returns true, Prism region
    /// navigation reuses an existing instance for this view instead of creating a new one.
    /// </summary>
    public class DeviceDetailsViewModel : ViewModelBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ICommunicationManager communicationManager;
        private readonly IProfiEnergyDataManager profiEnergyDataManager;
        private readonly IIolCallDataManager ioLinkCallDataManager;
        private readonly INetworkScannerManager scannerManager;
        private readonly IScannerFactoriesManager scannerFactoriesManager;
        private readonly IOptionsManagerV2 optionsManager;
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
        /// Fires every 6000 ms (System.Timers.Timer repeats by default) while enabled. No
        /// SynchronizingObject is set here, so Elapsed runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private readonly Timer diagBufferUpdateTimer;
        private bool isDeviceDetailExpanded;
        private RelayCommand refreshDataCommand;
        /// <summary>
        /// Set from ProfiEnergyModuleEvent and DeviceDetailsContinuousReadingDisableEvent; when
        /// true, UpdateData reads nothing at all.
        /// </summary>
        private bool isUpdateDisabled;
        /// <summary>
        /// Set from IoTestEvent; when true, UpdateData still reads the diagnostic buffer and power
        /// budget but skips the PROFIenergy and IO-Link reads.
        /// </summary>
        private bool isArUpdateDisabled;
        private bool readPeMeasurementData;
        private bool isPgPcInstalled;
        private IMissingSnmpManager missingSnmpManager;
        private RelayCommand installPgPcCommand;

        public DeviceDetailsViewModel(IEventAggregator eventAggregator, ICommunicationManager communicationManager, IProfiEnergyDataManager profiEnergyDataManager, IIolCallDataManager ioLinkCallDataManager, INetworkScannerManager scannerManager, IScannerFactoriesManager scannerFactoriesManager, IOptionsManagerV2 optionsManager, IMissingSnmpManager missingSnmpManager)
        {
            this.eventAggregator = eventAggregator;
            this.communicationManager = communicationManager;
            this.profiEnergyDataManager = profiEnergyDataManager;
            this.ioLinkCallDataManager = ioLinkCallDataManager;
            this.scannerManager = scannerManager;
            this.scannerFactoriesManager = scannerFactoriesManager;
            MissingSnmpManager = missingSnmpManager;
            this.optionsManager = optionsManager;
            // Created disabled; StartDiagBufferUpdate and StopDiagBufferUpdate turn it on and off
            // as the selected device changes.
            this.diagBufferUpdateTimer = new Timer(6000);
            this.diagBufferUpdateTimer.Elapsed += DiagBufferUpdateTimer_Elapsed;
            // Lets a failed diagnostic buffer read of the selected device surface as
            // DiagBufferState.
            this.communicationManager.CommunicationFailure += CommunicationManager_CommunicationFailure;
            this.readPeMeasurementData = false;
            this.DataUpdateDisabled = false;
            this.eventAggregator.GetEvent<IoTestEvent>().Subscribe(DisableArUpdate);
            // This event and the next both write the same flag, so the last message wins: if one
            // publishes true and the other later publishes false, reads resume.
            this.eventAggregator.GetEvent<ProfiEnergyModuleEvent>().Subscribe(DisableUpdate);
            this.eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Subscribe(DisableUpdate);
        }

        public ICommand RefreshDataCommand
        {
            get
            {
                // Created once on first access. It runs UpdateData, which still honors IsReadOnly
                // and the disable flags but not DataUpdateDisabled, which only the timer checks.
                refreshDataCommand = refreshDataCommand ?? new RelayCommand(p => UpdateData());
                return refreshDataCommand;
            }
        }

        public RelayCommand InstallPgPcCommand
        {
            get
            {
                installPgPcCommand = installPgPcCommand ?? new RelayCommand(InstallPgPc);
                return installPgPcCommand;
            }
        }

        public IMissingSnmpManager MissingSnmpManager
        {
            get
            {
                return missingSnmpManager;
            }
            set
            {
                missingSnmpManager = value;
                OnPropertyChanged("MissingSnmpManager");
            }
        }

        public bool IsAllExpanded { get { return isAllExpanded; } set { isAllExpanded = value; OnPropertyChanged("IsAllExpanded"); } }
        public bool IsDeviceDetailExpanded { get { return isDeviceDetailExpanded; } set { isDeviceDetailExpanded = value; OnPropertyChanged("IsDeviceDetailExpanded"); } }
        public bool IsImDataInDetailVisible { get { return isImDataInDetailVisible; } set { isImDataInDetailVisible = value; OnPropertyChanged("IsImDataInDetailVisible"); } }
        public bool IsDeviceSelected { get { return isDeviceSelected; } set { isDeviceSelected = value; OnPropertyChanged("IsDeviceSelected"); } }
        public bool IsMoreThanOneDeviceSelected { get { return isMoreThanOneDeviceSelected; } set { isMoreThanOneDeviceSelected = value; OnPropertyChanged("IsMoreThanOneDeviceSelected"); } }
        public bool IsPgPcInstalled { get { return isPgPcInstalled; } set { isPgPcInstalled = value; OnPropertyChanged("IsPgPcInstalled"); } }

        public IDevice SelectedDevice
        {
            get { return selectedDevice; }
            // IsDeviceSelected is set first because UpdateImRecordStatus reads it. Selecting an
            // online device therefore starts the timer and triggers an immediate read before the
            // change is announced.
            set { selectedDevice = value; IsDeviceSelected = SelectedDevice != null; StartDiagBufferUpdate(); UpdateImRecordStatus(); OnPropertyChanged("SelectedDevice"); }
        }
        public ObservableCollection<IDevice> SelectedDevices
        {
            get { return selectedDevices; }
            // For example, two devices give true, while one device or null gives false.
            set { selectedDevices = value; IsMoreThanOneDeviceSelected = selectedDevices != null && selectedDevices.Count > 1; OnPropertyChanged("SelectedDevices"); }
        }
        public IPort SelectedPort { get { return selectedPort; } set { selectedPort = value; HighlightPort(); OnPropertyChanged("SelectedPort"); } }
        public FailureType DiagBufferState { get { return diagBufferState; } set { diagBufferState = value; OnPropertyChanged("DiagBufferState"); } }
        public bool IsReadOnly { get { return isReadOnly; } set { isReadOnly = value; OnPropertyChanged("IsReadOnly"); } }
        public bool ReadPeMeasurementData { get { return readPeMeasurementData; } set { readPeMeasurementData = value; OnPropertyChanged("ReadPeMeasurementData"); } }
        /// <summary>
        /// Has no change notification and is checked only by the timer handler. A manual refresh or
        /// a selection change still reads while it is true.
        /// </summary>
        public bool DataUpdateDisabled { get; set; }
        /// <summary>
        /// Must be non-empty before SubscribeEvents for this instance to follow
        /// ChangeSelectedDeviceEvent; an empty or null key leaves selection to direct assignment
        /// only.
        /// </summary>
        public string DeviceDetailsKey { get; set; }

        public void ShowIOCheck(IDevice selectedDevice)
        {
            this.eventAggregator.GetEvent<ShowIoCheckEvent>().Publish(selectedDevice);
        }

        public void SubscribeEvents()
        {
            // Starts polling only if an online device is already selected; otherwise the timer is
            // switched off.
            StartDiagBufferUpdate();
            if (!string.IsNullOrEmpty(DeviceDetailsKey))
            {
                eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Subscribe(ChangeSelectedDevice);
            }
        }

        public void UnsubscribeEvents()
        {
            StopDiagBufferUpdate();
            if (!string.IsNullOrEmpty(DeviceDetailsKey))
            {
                eventAggregator.GetEvent<ChangeSelectedDeviceEvent>().Unsubscribe(ChangeSelectedDevice);
            }
        }

        /// <summary>
        /// Loads module's IMData.
        /// </summary>
        public void LoadModuleIm(IModule module)
        {
            var selectedDevice = this.SelectedDevice;
            // Requests the record only while module.IMRecord is still null. Once a record is
            // present, repeated calls for that module send nothing.
            if (module != null && selectedDevice != null && selectedDevice.IsOnline && module.IMRecord == null)
            {
                var ticket = new CommunicationTicket();
                communicationManager.GetModuleImRecord(ticket, this.SelectedDevice, module, false);
            }
        }

        private void InstallPgPc(object obj)
        {
            MissingSnmpManager.InstallPgPc();
        }

        private void DisableUpdate(bool isDisabled)
        {
            isUpdateDisabled = isDisabled;
        }

        private void DisableArUpdate(bool isDisabled)
        {
            isArUpdateDisabled = isDisabled;
        }

        private void StartDiagBufferUpdate()
        {
            if (SelectedDevice != null && SelectedDevice.IsOnline)
            {
                // Clearing the state first hides a failure left over from an earlier device or
                // session before the new reads start.
                this.DiagBufferState = FailureType.None;
                diagBufferUpdateTimer.Enabled = true;
                this.UpdateData();
            }
            else
            {
                // With no device, or an offline one, polling stops; nothing is read until an
                // online device is selected again.
                diagBufferUpdateTimer.Enabled = false;
            }
        }

        private void StopDiagBufferUpdate()
        {
            diagBufferUpdateTimer.Enabled = false;
        }

        private void ReadPowerBudget()
        {
            var selectedDevice = this.SelectedDevice;
            if (selectedDevice == null)
            {
                return;
            }

            var communicationTicket = new CommunicationTicket();
            communicationManager.GetDevicePdPortFoDataRealRecord(communicationTicket, selectedDevice);
        }

        private void ReadDiagnosticBuffer()
        {
            var selectedDevice = this.SelectedDevice;
            if (selectedDevice == null)
            {
                return;
            }

            var communicationTicket = new CommunicationTicket();
            communicationManager.GetDeviceDiagnosticBuffer(communicationTicket, selectedDevice);
        }

        private void ReadIoLinkData()
        {
            var selectedDevice = this.SelectedDevice;
            if (selectedDevice == null)
            {
                return;
            }

            ioLinkCallDataManager.ReadData(selectedDevice);
        }

        private void ReadProfiEnergyData()
        {
            var selectedDevice = this.SelectedDevice;
            if (selectedDevice == null)
            {
                return;
            }

            // Whether measurement data is included follows the bindable ReadPeMeasurementData flag
            // at the moment of each read.
            profiEnergyDataManager.ReadData(selectedDevice, ReadPeMeasurementData, 10000);
        }

        private void ChangeSelectedDevice(ChangeSelectedDeviceEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.Key))
            {
                // Keys compare case-insensitively, so "Main" matches "MAIN". Events carrying any
                // other key are ignored, which lets several details views share the event.
                if (args.Key.Equals(this.DeviceDetailsKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.SelectedDevice = args.SelectedDevice;
                    this.SelectedDevices = args.SelectedDevices;
                }
            }
        }

        private void UpdateImRecordStatus()
        {
            if (this.IsDeviceSelected)
            {
                // The I&M section is shown when the device reports IMSupported greater than zero,
                // or when any string property of its record is non-empty, even if IMSupported is
                // zero.
                if (this.SelectedDevice.IMRecord.IMSupported > 0 || ImRecordContainsData(this.selectedDevice.IMRecord))
                {
                    this.IsImDataInDetailVisible = true;
                }
                else
                {
                    this.IsImDataInDetailVisible = false;
                }
            }
        }

        private bool ImRecordContainsData(IMData iMData)
        {
            // Looks at every public IMData property. A non-string value becomes null through the
            // `as` cast and counts as empty. The loop does not stop at the first match; the result
            // is the same either way.
            PropertyInfo[] properties = typeof(IMData).GetProperties();
            bool containsData = false;
            foreach (PropertyInfo property in properties)
            {
                if (!string.IsNullOrEmpty(property.GetValue(iMData) as string))
                {
                    containsData = true;
                }
            }
            return containsData;
        }

        void DiagBufferUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Only the periodic timer path checks this flag.
            if (!this.DataUpdateDisabled)
            {
                this.UpdateData();
            }
        }

        private void UpdateData()
        {
            if (!IsReadOnly)
            {
                if (!isUpdateDisabled)
                {
                    // Devices whose interface role can act as a controller are skipped entirely,
                    // and a null selection reads nothing. Each read below starts its own request
                    // with a fresh CommunicationTicket or manager call.
                    if (SelectedDevice != null && !SelectedDevice.InterfaceRole.CanBeController())
                    {
                        ReadDiagnosticBuffer();
                        ReadPowerBudget();
                        if (!isArUpdateDisabled)
                        {
                            ReadProfiEnergyData();
                            ReadIoLinkData();
                        }
                        ReadWirelessData();
                    }
                }
            }
        }

        private void ReadWirelessData()
        {
        }

        private void CommunicationManager_CommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // Only diagnostic buffer failures count, and only for the currently selected device.
            // The == check on the interface type is reference equality, so a failure for an
            // earlier selection is ignored.
            if (e.OperationType == Operation.DiagBufer && e.Device == SelectedDevice)
            {
                this.DiagBufferState = e.TypeOfFailure;
            }
        }

        private void HighlightPort()
        {
            // Clearing the port (null) publishes nothing, so the topology view keeps its last
            // highlight.
            if (SelectedPort != null)
            {
                eventAggregator.GetEvent<HighlightPortInTopologyEvent>().Publish(SelectedPort);
            }
        }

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
    }
}
