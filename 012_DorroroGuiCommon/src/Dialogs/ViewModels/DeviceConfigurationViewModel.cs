using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Properties;
using Prism.Events;
using Prism.Ioc;
using Velteza.Common.ViewModels;
using Velteza.Network.Communication.PacketCommunication.Builders;
using Velteza.Network.Communication.Utilities;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Domain;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Exceptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    /// <summary>
    /// This class is the view model for the device configuration
    /// </summary>
    public class DeviceConfigurationViewModel : ViewModelBase
    {
        // command that is fired when the user closes the window and saves all configuration details
        private ICommand setCommand;

        // command that is fired when the user closes the window without saving
        private ICommand cancelCommand;

        // command that is fired when the user uses the check mask button to store a correct subnet mask
        private ICommand checkMaskCommand;

        // command that is fired when the user closes the window and saves all configuration details for the whole device list
        private ICommand setAllCommand;

        // the device
        private IDevice device;

        // the selected interface
        private IPnInterface selectedInterface;

        // name of station
        private string nameOfStation;

        // ip address
        private string ipAddress;

        // subnet mask
        private string networkMask;

        // gateway to other net
        private string gateway;

        // set ip configuration values for the batch configuration
        private bool setIpAddress;

        // set name of station value for the batch configuration
        private bool setNameOfStation;

        // use static ip address
        private bool useStaticIp;

        // use the dhcp settings
        private bool useDhcpSettings;

        // identification type MAC address
        private bool dhcpMacAddress;

        // identification type device name
        private bool dhcpDeviceName;

        // identification type device id read from the dcp packet "option client identifier"
        private bool dhcpClientId;

        // the special device id, if it could be read from another packet than the client identifier
        private string dhcpClientIdName;

        // Indicates, if the network configuration will be stored in the device permanently
        private bool permanent;

        // Indicates, if the default router shall be used
        private bool useRouter;

        // Filter device list fields
        private bool filter;

        // The configured devices list
        private IEnumerable<Device> configuredDevices;

        // The selected configured device
        private Device selectedDeviceConf;

        // message box service
        private readonly IMessageBoxService messageBoxService;

        // proceed with the configuration
        private bool proceed;

        // parametrization failed
        private bool parametrizationFailed;

        // the ar communicator
        private readonly ICommunicationManager communicationManager;

        // the dispatcher
        private readonly Dispatcher dispatcher;

        // the list with the selected devices
        private IList<DeviceConfiguration> devices;

        // the setting of the name of station was approved by the user - it is only necessary once
        private bool setApprovel;

        // the list of devices with changed names
        private IList<DeviceConfiguration> setDeviceNames;

        // the list of devices with aligned names
        private readonly List<DeviceConfiguration> assignedDeviceNames;

        // list of devices, interfaces and multiports
        private IList<IPnInterfaceBase> setDevices;

        // event aggregator
        private readonly IEventAggregator eventAggregator;

        // the device or interface whose ip settings are configured
        private IPnInterfaceBase selectedDevice;

        // the warning message
        private string warningMessage;

        // show ui, if process has finished
        private bool showFeedback;

        // response count varaiable
        private int responseCount;

        // the device count variable
        private int setDeviceNamesCount;
        private bool logResults;
        private ObservableCollection<IPnInterface> interfaces;

        // timer for the feedback message
        private readonly Timer feedbackTimer;

        // the ar ticket
        private CommunicationTicket arTicket;

        // the ip ticket
        private CommunicationTicket ipTicket;
        private readonly IDeviceIndicationManager deviceIndicationManager;
        private readonly INetworkCoreManager networkCoreManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="communicationManager">The communication manager (needed for the batch configuration).</param>
        /// <param name="deviceIndicationManager">the device indication manager</param>
        public DeviceConfigurationViewModel(ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, INetworkCoreManager networkCoreManager)
        {
            // The dispatcher of the constructing thread is used for all callbacks, so the view
            // model must be created on the UI thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.NameOfStation = string.Empty;
            this.SetNameOfStation = true;
            this.SetIpAddress = false;
            this.UseStaticIp = true;
            this.UseDhcpSettings = false;
            this.Permanent = true;
            this.DhcpMacAddress = true;
            this.networkCoreManager = networkCoreManager;
            this.communicationManager = communicationManager;
            this.WarningMessage = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningMessage;
            this.messageBoxService = ContainerLocator.Container.Resolve<IMessageBoxService>();
            this.eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
            this.assignedDeviceNames = new List<DeviceConfiguration>();
            // Elapsed is raised on a thread-pool thread, not the UI thread, so
            // FeedbackTimer_Elapsed has to go through the dispatcher.
            this.feedbackTimer = new Timer(1000);
            this.feedbackTimer.Elapsed += this.FeedbackTimer_Elapsed;
            this.deviceIndicationManager = deviceIndicationManager;
        }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="device">The device or a single pnInterface which will be configured.</param>
        /// <param name="communicationManager">The communication manager (needed for the batch configuration).</param>
        /// <param name="deviceIndicationManager">the device indication manager</param>
        public DeviceConfigurationViewModel(IPnInterfaceBase device, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, INetworkCoreManager networkCoreManager)
            : this(communicationManager, deviceIndicationManager, networkCoreManager)
        {
            // The argument must be an interface or an IDevice. Any other type makes the cast
            // throw, while null leaves Device null.
            if (device is IPnInterface pnInterface)
            {
                this.SelectedInterface = pnInterface;
            }
            else
            {
                this.Device = (IDevice)device;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="devices">The device list for batch configuration.</param>
        /// <param name="topology">The topology.</param>
        /// <param name="communicationManager">The communication manager (needed for the batch configuration).</param>
        /// <param name="deviceIndicationManager">the device indication manager</param>
        public DeviceConfigurationViewModel(IList<DeviceConfiguration> devices, Topology topology, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, INetworkCoreManager networkCoreManager)
            : this(communicationManager, deviceIndicationManager, networkCoreManager)
        {
            this.Devices = devices;
            this.Topology = topology;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationViewModel"/> class.
        /// </summary>
        /// <param name="device">The device or a single pnInterface which will be configured.</param>
        /// <param name="topology">The topology.</param>
        /// <param name="communicationManager">The communication manager (needed for the batch configuration).</param>
        /// <param name="deviceIndicationManager">the device indication manager</param>
        public DeviceConfigurationViewModel(IPnInterfaceBase device, Topology topology, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, INetworkCoreManager networkCoreManager)
            : this(communicationManager, deviceIndicationManager, networkCoreManager)
        {
            this.Topology = topology;

            // The argument must be an interface or an IDevice. Any other type makes the cast
            // throw, while null leaves Device null.
            if (device is IPnInterface pnInterface)
            {
                this.SelectedInterface = pnInterface;
            }
            else
            {
                this.Device = (IDevice)device;
            }
        }
        #endregion

        #region public event handler

        /// <summary>
        /// Close window event
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;

        /// <summary>
        /// Configuration finished event (meant for the agent to start a network validation)
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationFinished;
        #endregion

        #region public properties

        /// <summary>
        /// Gets the SetCommand.
        /// </summary>
        public ICommand SetCommand
        {
            get
            {
                // The command is created once and cached, so bindings always get the same
                // instance.
                return this.setCommand ?? (this.setCommand = new RelayCommand(param => this.Set()));
            }
        }

        /// <summary>
        /// Gets the SetAllCommand.
        /// </summary>
        public ICommand SetAllCommand
        {
            get
            {
                return this.setAllCommand ?? (this.setAllCommand = new RelayCommand(param => this.SetAll()));
            }
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand ?? (this.cancelCommand = new RelayCommand(param => this.OnCloseWindow()));
            }
        }

        /// <summary>
        /// Gets the CheckMaskCommand.
        /// </summary>
        public ICommand CheckMaskCommand
        {
            get
            {
                return this.checkMaskCommand ?? (this.checkMaskCommand = new RelayCommand(param => this.CheckSubnetMask()));
            }
        }

        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
        /// </value>
        public string WarningMessage
        {
            get
            {
                return this.warningMessage;
            }

            set
            {
                this.warningMessage = value;
                this.OnPropertyChanged("WarningMessage");
            }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public IDevice Device
        {
            get
            {
                return this.device;
            }

            set
            {
                this.device = value;
                this.OnPropertyChanged("Device");
                // Setting the device overwrites everything the user has typed with the device's
                // current values.
                this.GetParametersFromDevice(device);
            }
        }

        /// <summary>
        /// Gets or sets the selected interface.
        /// </summary>
        public IPnInterface SelectedInterface
        {
            get
            {
                return this.selectedInterface;
            }

            set
            {
                this.selectedInterface = value;
                this.OnPropertyChanged("SelectedInterface");
                // Setting the interface overwrites everything the user has typed with the
                // interface's current values.
                this.GetParametersFromDevice(selectedInterface);
            }
        }

        /// <summary>
        /// Gets or sets the interfaces.
        /// </summary>
        public ObservableCollection<IPnInterface> Interfaces
        {
            get
            {
                return this.interfaces;
            }

            set
            {
                this.interfaces = value;
                this.OnPropertyChanged("Interfaces");
            }
        }

        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        public IList<DeviceConfiguration> Devices
        {
            get
            {
                return this.devices;
            }

            set
            {
                this.devices = value;
                this.OnPropertyChanged("Devices");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show feedback].
        /// </summary>
        public bool ShowFeedback
        {
            get
            {
                return this.showFeedback;
            }

            set
            {
                this.showFeedback = value;
                this.OnPropertyChanged("ShowFeedback");
            }
        }

        /// <summary>
        /// Gets or sets the Topology.
        /// </summary>
        public Topology Topology { get; set; }
        public bool LogResults
        {
            get
            {
                return this.logResults;
            }

            set
            {
                this.logResults = value;
                this.OnPropertyChanged("LogResults");
            }
        }

        /// <summary>
        /// Gets or sets the name of station.
        /// </summary>
        public string NameOfStation
        {
            get
            {
                return this.nameOfStation;
            }

            set
            {
                this.nameOfStation = value;
                this.OnPropertyChanged("NameOfStation");
            }
        }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return this.ipAddress;
            }

            set
            {
                this.ipAddress = value;
                this.OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the network mask.
        /// </summary>
        public string NetworkMask
        {
            get
            {
                return this.networkMask;
            }

            set
            {
                this.networkMask = value;
                this.OnPropertyChanged("NetworkMask");
            }
        }

        /// <summary>
        /// Gets or sets the gateway.
        /// </summary>
        public string Gateway
        {
            get
            {
                return this.gateway;
            }

            set
            {
                this.gateway = value;
                this.OnPropertyChanged("Gateway");
            }
        }

        /// <summary>
        /// Gets or sets the SetIpAddress value.
        /// </summary>
        public bool SetIpAddress
        {
            get
            {
                return this.setIpAddress;
            }

            set
            {
                this.setIpAddress = value;
                this.OnPropertyChanged("SetIpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the SetNameOfStation value.
        /// </summary>
        public bool SetNameOfStation
        {
            get
            {
                return this.setNameOfStation;
            }

            set
            {
                this.setNameOfStation = value;
                this.OnPropertyChanged("SetNameOfStation");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use static ip].
        /// </summary>
        public bool UseStaticIp
        {
            get
            {
                return this.useStaticIp;
            }

            set
            {
                this.useStaticIp = value;
                this.OnPropertyChanged("UseStaticIp");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use dhcp settings].
        /// </summary>
        public bool UseDhcpSettings
        {
            get
            {
                return this.useDhcpSettings;
            }

            set
            {
                this.useDhcpSettings = value;
                this.OnPropertyChanged("UseDhcpSettings");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dhcp mac  address].
        /// </summary>
        public bool DhcpMacAddress
        {
            get
            {
                return this.dhcpMacAddress;
            }

            set
            {
                this.dhcpMacAddress = value;
                this.OnPropertyChanged("DhcpMacAddress");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dhcp device name].
        /// </summary>
        public bool DhcpDeviceName
        {
            get
            {
                return this.dhcpDeviceName;
            }

            set
            {
                this.dhcpDeviceName = value;
                this.OnPropertyChanged("DhcpDeviceName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [dhcp client id].
        /// </summary>
        public bool DhcpClientId
        {
            get
            {
                return this.dhcpClientId;
            }

            set
            {
                this.dhcpClientId = value;
                this.OnPropertyChanged("DhcpClientId");
            }
        }

        /// <summary>
        /// Gets or sets the special device id, if it could be read from another packet.
        /// </summary>
        public string DhcpClientIdName
        {
            get
            {
                return this.dhcpClientIdName;
            }

            set
            {
                this.dhcpClientIdName = value;
                this.OnPropertyChanged("DhcpClientIdName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [permanent].
        /// </summary>
        public bool Permanent
        {
            get
            {
                return this.permanent;
            }

            set
            {
                this.permanent = value;
                this.OnPropertyChanged("Permanent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use default router].
        /// </summary>
        public bool UseRouter
        {
            get
            {
                return this.useRouter;
            }

            set
            {
                this.useRouter = value;
                this.OnPropertyChanged("UseRouter");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ips filter].
        /// </summary>
        public bool Filter
        {
            get
            {
                return this.filter;
            }

            set
            {
                this.filter = value;
                this.OnPropertyChanged("Filter");
                // Each toggle rebuilds the entry list from ConfiguredDevices.
                this.FilterConfigurationEntries();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [parametrization failed].
        /// </summary>
        public bool ParametrizationFailed
        {
            get
            {
                return this.parametrizationFailed;
            }

            set
            {
                this.parametrizationFailed = value;
                this.OnPropertyChanged("ParametrizationFailed");
            }
        }

        /// <summary>
        /// Gets or sets the configured devices.
        /// </summary>
        /// <value>
        /// The ips.
        /// </value>
        public IEnumerable<Device> ConfiguredDevices
        {
            get
            {
                return this.configuredDevices;
            }

            set
            {
                // This rebuilds ConfigurationEntries, which raises the change notification for the
                // list. No notification is raised for ConfiguredDevices itself.
                this.configuredDevices = value;
                this.FilterConfigurationEntries();
            }
        }

        /// <summary>
        /// Gets or sets the configuration entries.
        /// </summary>
        /// <value>
        /// The ips.
        /// </value>
        public IList<DeviceViewModel> ConfigurationEntries { get; set; }

        /// <summary>
        /// Gets or sets the configured device.
        /// </summary>
        /// <value>
        /// The ip.
        /// </value>
        public Device SelectedDeviceConf
        {
            get
            {
                return this.selectedDeviceConf;
            }

            set
            {
                this.selectedDeviceConf = value;
                this.OnPropertyChanged("SelectedDeviceConf");
                // Choosing a configured entry copies its values into the dialog fields.
                this.GetParametersFromDevice(this.selectedDeviceConf);
            }
        }
        #endregion

        #region private help methods

        /// <summary>
        /// Pre-fills the complete configuration dialog properties.
        /// </summary>
        /// <param name="device">The device.</param>
        private void GetParametersFromDevice(IPnInterfaceBase device)
        {
            if (device != null)
            {
                this.NameOfStation = device.NameOfStation;
                this.IpAddress = device.IpAddress;
                this.NetworkMask = device.NetworkMask;
                this.Gateway = device.GatewayIp;

                if (device is IDevice pnDevice)
                {
                    // The list is rebuilt for each device and holds only online interfaces. It is
                    // filled after SelectedInterface has been set.
                    this.Interfaces = new ObservableCollection<IPnInterface>();
                    
                    // Setting SelectedInterface reloads the fields from that interface. So for a
                    // device with an online interface, the dialog shows the interface's values.
                    // Without any, SelectedInterface becomes null and the device's own values
                    // stay.
                    this.SelectedInterface = pnDevice.Interfaces.FirstOrDefault(p => p.IsOnline);
                    foreach (IPnInterface pnInterface in pnDevice.Interfaces)
                    {
                        if (pnInterface.IsOnline)
                        {
                            this.Interfaces.Add(pnInterface);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets all parameters of the selected interface.
        /// </summary>
        private void Set()
        {
            try
            {
                this.ParametrizationFailed = false;
                // The new configuration carries only the entered name. With the target, it forms a
                // one-entry list, so single configuration takes the same path as the batch.
                Device newConfiguration = new Device();
                newConfiguration.NameOfStation = this.NameOfStation;
                IPnInterfaceBase oldConfiguration = newConfiguration;

                IPnInterfaceBase selectedDevice;
                // An explicitly selected interface takes precedence over the device.
                if (this.SelectedInterface != null)
                {
                    selectedDevice = this.SelectedInterface;
                }
                else
                {
                    selectedDevice = this.Device;
                }

                if (selectedDevice != null)
                {
                    List<DeviceConfiguration> devices = new List<DeviceConfiguration> { new DeviceConfiguration(selectedDevice, oldConfiguration, string.Empty, BuilderDhcpIdentType.DHCP_IDENT_TYPE_DEVICE_NAME_EMPTY, null) };
                    
                    // set the name of station.
                    this.SetDeviceNames(devices);

                    this.SetIPSettings();
                }

                // The window closes as soon as the requests have been started. Their results
                // arrive later through the callbacks and message boxes.
                this.OnCloseWindow();
            }
            catch (NetscannerException)
            {
                this.ShowParametrizationFailedErrorMessage();
                this.ParametrizationFailed = true;
            }
        }

        /// <summary>
        /// Shows the parametrization failed error message.
        /// </summary>
        private void ShowParametrizationFailedErrorMessage()
        {
            string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorMsgTitle;
            string id = this.Device != null ? this.Device.ChassisId : (this.SelectedInterface != null ? this.SelectedInterface.ChassisId : string.Empty);
            string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorMessage, id);
            this.messageBoxService.ShowError(title, msg);
        }

        /// <summary>
        /// Sets all configured devices.
        /// </summary>
        private void SetAll()
        {
            try
            {
                this.proceed = true;
                this.ParametrizationFailed = false;
                // Without a device list, nothing is sent and the window closes.
                if (this.Devices != null)
                {
                    // set the name of station.
                    this.SetDeviceNames(this.Devices);

                    // after setting the name of stations set the ip settings to all devices with approved name of stations
                    this.SetIPSettings();
                }
            }
            catch (NetscannerException)
            {
                this.ShowParametrizationFailedErrorMessage();
                this.ParametrizationFailed = true;
            }
            finally
            {
                // close the window, if nothing went wrong
                if (this.proceed)
                {
                    this.OnCloseWindow();
                }
            }
        }

        /// <summary>
        /// Sets the names.
        /// </summary>
        /// <param name="devices">The list of devices.</param>
        private void SetDeviceNames(IList<DeviceConfiguration> devices)
        {
            this.proceed = true;
            this.ParametrizationFailed = false;

            // With the name option off, the whole step is skipped and proceed stays true.
            if (this.SetNameOfStation)
            {
                // The counters must start at zero because DeviceNameFailedCallback compares them
                // to decide when to show the summary.
                this.setDevices = new List<IPnInterfaceBase>();
                this.assignedDeviceNames.Clear();
                this.responseCount = 0;
                this.setDeviceNamesCount = 0;

                // (1) check the name of stations for doubled values
                foreach (DeviceConfiguration config in devices)
                {
                    // Entries that cannot be configured are skipped silently here.
                    if (config.IsConfigurationPossible)
                    {
                        // 1.1 if the old name is different to the new one and another device has the same name already on it, ask the user
                        if ((config.OldConfiguration.NameOfStation != config.NewConfiguration.NameOfStation) &&
                            this.Topology.ContainsDeviceName(config.NewConfiguration.NameOfStation, config.OldConfiguration))
                        {
                            string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle01;
                            string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg01, config.NewConfiguration.NameOfStation);
                            var res = this.messageBoxService.ShowQuestion(title, msg);

                            // A No does not end the loop. Later entries are still checked and may
                            // ask again, but with proceed false none of them is added to
                            // setDevices.
                            if (res == MessageBoxResult.No)
                            {
                                NameOfStation = config.NewConfiguration.NameOfStation;
                                ParametrizationFailed = true;
                                proceed = false;
                            }
                        }

                        // 1.2 check, if the name of station is available
                        if (string.IsNullOrEmpty(config.NewDeviceName))
                        {
                            string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle02;
                            string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg02, config.OldConfiguration.ChassisId);
                            var res = this.messageBoxService.ShowQuestion(title, msg);

                            if (res == MessageBoxResult.No)
                            {
                                NameOfStation = config.NewConfiguration.NameOfStation;
                                ParametrizationFailed = true;
                                proceed = false;
                            }
                        }

                        // 1.3 add the pnInterface to the list, if it differs from the old configuration (otherwise nothing would happen)
                        if (proceed && !config.OldDeviceName.Equals(config.NewDeviceName))
                        {
                            // Only entries whose name really changes are queried. OldDeviceName is
                            // dereferenced by Equals just above, so it must not be null for any
                            // possible entry.
                            this.setDevices.Add(config.OldConfiguration);
                        }
                    }
                }

                // Either no entry was possible, no name changed, or the user declined. The
                // information box appears only when ShowFeedback is set.
                if (!this.setDevices.Any())
                {
                    if (this.ShowFeedback)
                    {
                        // there was nothing to configure
                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle01;
                        string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg01;
                        this.messageBoxService.ShowInformation(title, msg);
                    }

                    proceed = false;
                }

                // (2) rename the devices, if everything has been checked and accepted
                if (proceed && this.communicationManager != null)
                {
                    // (2.1) create the tickets
                    this.setDeviceNames = devices;
                    // The connection warning is enabled again at the start of every run. Ticking
                    // its checkbox only suppresses it for the rest of this run.
                    this.setApprovel = true;
                    this.arTicket = new CommunicationTicket();

                    // Subscribe before starting the query so that a completion raised right away
                    // is not missed. Both handlers remove themselves when their ticket arrives, so
                    // each run needs a fresh subscription.
                    this.communicationManager.ParallelCommunicationFinished += this.CommunicationManager_ParallelCommunicationFinished;
                    this.communicationManager.ParallelCommunicationFailure += this.CommunicationManager_ParallelCommunicationFailure;

                    // (2.2) determine the current arConnections without blocking the ui
                    this.communicationManager.GetDeviceArDataRecords(this.arTicket, this.setDevices);

                    // (2.3) no further operation neccesary. All upcoming actions will be triggered by the above started AR process.
                    proceed = false;
                }
            }
        }

        /// <summary>
        /// Handles the ParallelCommunicationFailure event of the communicationManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CommunicationFailureEventArgs"/> instance containing the event data.</param>
        private void CommunicationManager_ParallelCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // Dispatcher.Invoke runs SetName on the UI thread and blocks the raising thread until
            // SetName, including its message boxes, returns. A failed AR query still goes on to
            // set the names, using whatever ArConnections the interfaces hold.
            this.dispatcher.Invoke(() =>
            {
                if (e.Ticket.Equals(this.arTicket))
                {
                    // Both handlers are removed together, so whichever of finished or failure
                    // comes first is the only one handled for this run.
                    this.communicationManager.ParallelCommunicationFinished -= this.CommunicationManager_ParallelCommunicationFinished;
                    this.communicationManager.ParallelCommunicationFailure -= this.CommunicationManager_ParallelCommunicationFailure;

                    this.SetName();
                }
            });
        }

        /// <summary>
        /// Handles the ParallelCommunicationFinished event of the ScannerManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dorroro.Common.Events.CommunicationFinishedEventArgs"/> instance containing the event data.</param>
        private void CommunicationManager_ParallelCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            this.dispatcher.Invoke(() =>
            {
                // The manager raises this event for every operation it runs. Only the AR query
                // started with this ticket may continue to SetName.
                if (e.Ticket.Equals(this.arTicket) && (e.OperationType == Operation.GetDeviceArDataRecords))
                {
                    this.communicationManager.ParallelCommunicationFinished -= this.CommunicationManager_ParallelCommunicationFinished;
                    this.communicationManager.ParallelCommunicationFailure -= this.CommunicationManager_ParallelCommunicationFailure;

                    this.SetName();
                }
            });
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        private void SetName()
        {
            // This walks every entry, not only those collected in setDevices, so the name
            // comparison below is repeated to skip unchanged entries.
            foreach (DeviceConfiguration config in this.setDeviceNames)
            {
                if (config.IsConfigurationPossible)
                {
                    // This is reset for each entry so that an exception on one entry does not mark
                    // the next one as failed.
                    this.ParametrizationFailed = false;

                    try
                    {
                        // check, if the name has changed
                        if (!config.OldDeviceName.Equals(config.NewDeviceName))
                        {
                            // The wait cursor is set for each changed entry. The finally block
                            // below always clears it, also when an exception is caught.
                            Mouse.OverrideCursor = Cursors.Wait;

                            // (1) check the ar-connection
                            IPnInterfaceBase oldConfiguration = config.OldConfiguration;
                            if (oldConfiguration != null)
                            {
                                // setApprovel false means the user ticked the box in an earlier
                                // warning of this run. In that case, connected devices are renamed
                                // without asking again.
                                if (!oldConfiguration.ArConnections.Any() || !this.setApprovel)
                                {
                                    // (1.1) no problem found
                                    this.SetNameOfStationToInterface(config.OldConfiguration, config.NewDeviceName, this.Permanent);

                                    // (1.2) increment the device count and start the feedback timer
                                    this.setDeviceNamesCount += 1;
                                    this.StartFeedbackTimer();
                                }
                                else
                                {
                                    // (1.3) the device is connected to a controller -> warn the engineer

                                    // change the cursor to default
                                    Mouse.OverrideCursor = null;

                                    string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle03;
                                    string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg03, config.OldDeviceName, config.OldConfiguration.ChassisId);
                                    var res = this.messageBoxService.ShowWarningQuestion(title, msg, true);

                                    // Yes sends the request and counts it. No leaves this entry
                                    // untouched and goes on with the next one.
                                    if (res.Result == MessageBoxResult.Yes)
                                    {
                                        Mouse.OverrideCursor = Cursors.Wait;

                                        // issue mahis 13995 - The Question dialog shows up every time for each controller networks, when they are connected to DORRORO and selected multiple
                                        this.setApprovel = !res.IsChecked;
                                        this.SetNameOfStationToInterface(config.OldConfiguration, config.NewDeviceName, this.Permanent);

                                        // (1.2) increment the device count and start the feedback timer
                                        this.setDeviceNamesCount += 1;
                                        this.StartFeedbackTimer();
                                    }
                                }
                            }
                        }

                        // This is set after every entry that throws nothing, including one the
                        // user declined. After the loop, proceed reflects the last entry handled.
                        this.proceed = true;
                    }
                    catch (ValidationException ex)
                    {
                        this.proceed = false;
                        this.ParametrizationFailed = true;

                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle02;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg02, ex.Message);
                        this.messageBoxService.ShowError(title, msg);
                    }
                    catch (NetscannerException)
                    {
                        this.proceed = false;
                        this.ParametrizationFailed = true;

                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, config.OldConfiguration.ChassisId);
                        this.messageBoxService.ShowError(title, msg);
                    }
                    catch (DorroroException)
                    {
                        this.proceed = false;
                        this.ParametrizationFailed = true;

                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, config.OldConfiguration.ChassisId);
                        this.messageBoxService.ShowError(title, msg);
                    }
                    finally
                    {
                        // This always clears the override, so a dialog shown after an exception
                        // does not keep the wait cursor.
                        Mouse.OverrideCursor = null;
                    }
                }
                else
                {
                    config.ParametrizationFailed = true;
                    continue;
                }
                
                config.ParametrizationFailed = ParametrizationFailed;
            }

            // complete or clear the string used in the view to show the complete configuration steps.
            this.eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);

            // close the window, if nothing went wrong
            if (this.proceed)
            {
                this.OnCloseWindow();
            }

            // This is raised whether or not the window was closed, so listeners also hear about
            // runs in which an entry failed.
            this.OnConfigurationFinished();
        }

        /// <summary>
        /// Update the name of station of one device.
        /// </summary>
        /// <param name="profinetInterface">The device.</param>
        /// <param name="networkName">New name.</param>
        /// <param name="isPermanent">if set to <c>true</c> the name is stored permanently.</param>
        private void SetNameOfStationToInterface(Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase profinetInterface, string networkName, bool isPermanent)
        {
            // The request runs asynchronously. Timeouts and failures share one handler, and they
            // are reported like exceptions, as COMMUNICATION_ERROR, through
            // DeviceNameFailedCallback.
            SetNameOfStationRequestParameters setNameOfStationRequestParameters = new SetNameOfStationRequestParameters()
            {
                ProfinetInterface = profinetInterface,
                NameOfStation = networkName,
                IsPermanent = isPermanent,
                Priority = PacketPriority.High,
                CommunicationFinished = this.NameOfStationCommunicationFinished,
                CommunicationTimedOut = this.NameOfStationCommunicationProblem,
                CommunicationException = this.NameOfStationCommunicationException,
                CommunicationFailure = this.NameOfStationCommunicationProblem,
            };
            this.networkCoreManager.ProcessingManager.ProcessRequest(setNameOfStationRequestParameters);
        }

        private void NameOfStationCommunicationException(Velteza.Scanner.Processing.Domain.ICommunicationException communicationException)
        {
            this.DeviceNameFailedCallback(communicationException.Parameters.ProfinetInterface, DcpErrors.COMMUNICATION_ERROR);
        }

        private void NameOfStationCommunicationProblem(Velteza.Scanner.Processing.Domain.ICommunicationRequestParameters communicationParameters)
        {
            this.DeviceNameFailedCallback(communicationParameters.ProfinetInterface, DcpErrors.COMMUNICATION_ERROR);
        }

        private void NameOfStationCommunicationFinished(Velteza.Scanner.Processing.Domain.ICommunicationResponse communicationResponse)
        {
            // Only the first response packet is read. If there is none, the request is neither
            // counted nor reported here.
            Velteza.Network.Communication.PacketCommunication.Domain.IPacketData responsePacketData = communicationResponse.Response.Responses.FirstOrDefault();
            if (responsePacketData != null)
            {
                DcpErrors error = responsePacketData.Packet.GetDcpGetSetError();
                this.DeviceNameFailedCallback(communicationResponse.Parameters.ProfinetInterface, error);
            }
        }

        /// <summary>
        /// Updates the IP address.
        /// </summary>
        /// <param name="profinetInterface">The device or interface.</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="subnetMask">The subnet mask.</param>
        /// <param name="gateway">The gateway.</param>
        private void SetIpAddressToInterface(Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase profinetInterface, string ipAddress, string subnetMask, string gateway, bool isPermanent, bool useDhcpSettings, DhcpIdentificationType identification, string dhcpClientIdName)
        {
            if (useDhcpSettings)
            {
                SetDhcpClientIdRequestParameters setDhcpClientIdRequestParameters = new SetDhcpClientIdRequestParameters()
                {
                    ProfinetInterface = profinetInterface,
                    DhcpIdentificationOption = identification,
                    ClientId = dhcpClientIdName,
                    IsPermanent = isPermanent,
                    Priority = PacketPriority.High,
                    CommunicationFinished = this.IpAddressCommunicationFinished,
                    CommunicationTimedOut = this.IpAddressCommunicationProblem,
                    CommunicationException = this.IpAddressCommunicationException,
                    CommunicationFailure = this.IpAddressCommunicationProblem,
                };
                this.networkCoreManager.ProcessingManager.ProcessRequest(setDhcpClientIdRequestParameters);
            }
            else
            {
                SetIpSuiteRequestParameters setIpSuiteRequestParameters = new SetIpSuiteRequestParameters()
                {
                    ProfinetInterface = profinetInterface,
                    IpAddress = ipAddress,
                    SubnetMask = subnetMask,
                    Gateway = gateway,
                    IsPermanent = isPermanent,
                    Priority = PacketPriority.High,
                    CommunicationFinished = this.IpAddressCommunicationFinished,
                    CommunicationTimedOut = this.IpAddressCommunicationProblem,
                    CommunicationException = this.IpAddressCommunicationException,
                    CommunicationFailure = this.IpAddressCommunicationProblem,
                };
                this.networkCoreManager.ProcessingManager.ProcessRequest(setIpSuiteRequestParameters);
            }
        }

        private void IpAddressCommunicationException(Velteza.Scanner.Processing.Domain.ICommunicationException communicationException)
        {
            this.IpConfigFailedCallback(communicationException.Parameters.ProfinetInterface, DcpErrors.COMMUNICATION_ERROR);
        }

        private void IpAddressCommunicationProblem(Velteza.Scanner.Processing.Domain.ICommunicationRequestParameters communicationParameters)
        {
            this.IpConfigFailedCallback(communicationParameters.ProfinetInterface, DcpErrors.COMMUNICATION_ERROR);
        }

        private void IpAddressCommunicationFinished(Velteza.Scanner.Processing.Domain.ICommunicationResponse communicationResponse)
        {
            Velteza.Network.Communication.PacketCommunication.Domain.IPacketData responsePacketData = communicationResponse.Response.Responses.FirstOrDefault();
            if (responsePacketData != null)
            {
                DcpErrors error = responsePacketData.Packet.GetDcpGetSetError();
                this.IpConfigFailedCallback(communicationResponse.Parameters.ProfinetInterface, error);
            }
        }

        /// <summary>
        /// Starts the feedback timer.
        /// </summary>
        private void StartFeedbackTimer()
        {

            // The one-second countdown starts with the first request of a run. Later requests do
            // not restart or extend it.
            if (!this.feedbackTimer.Enabled)
            {
                this.feedbackTimer.Start();
            }
        }

        /// <summary>
        /// Device name failed callback.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="error">Error code (0 if no error occurred).</param>
        private void DeviceNameFailedCallback(Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase device, DcpErrors error)
        {
            // BeginInvoke queues the work on the UI thread, so responseCount and
            // assignedDeviceNames are only touched there. The request callbacks can therefore
            // arrive on any thread without a lock.
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                this.responseCount += 1;

                if (error != DcpErrors.NO_ERROR)
                {
                    string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                    string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, device.ChassisId);
                    this.messageBoxService.ShowError(title, msg);
                }
                else
                {
                    // add it or remove it from the list
                    DeviceConfiguration config = this.setDeviceNames.FirstOrDefault(p => p.OldConfiguration.ChassisId == device.ChassisId);
                    if (config != null)
                    {
                        this.assignedDeviceNames.Add(config);
                    }
                }

                // if every response was delivered, show the results
                if (this.responseCount == this.setDeviceNamesCount)
                {
                    this.ShowFeedbackMessage();
                }
            }));
        }

        /// <summary>
        /// Triggers the [feedback timer] event action.
        /// </summary>
        private void FeedbackTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // treats the callback as an job in the dispatchers queue => the responses cannot disturb the timer action
            this.dispatcher.BeginInvoke(new Action(this.ShowFeedbackMessage));
        }

        /// <summary>
        /// Shows the feedback message.
        /// </summary>
        private void ShowFeedbackMessage()
        {
            // System.Timers.Timer repeats by default, so it is stopped first. Each start then
            // produces at most one summary from the timer.
            this.feedbackTimer.Stop();
            if (this.ShowFeedback)
            {
                // For example, with three requests sent: if two are confirmed, the success message
                // reports 2, and the failed one has already shown its own error. If none is
                // confirmed, the failure message reports 3. The counts are read as they stand when
                // this runs, so a summary triggered by the timer before any success arrives
                // reports every sent request as failed.
                if (this.assignedDeviceNames.Any())
                {
                    // show the number of devices that were renamed
                    if (this.assignedDeviceNames.Count > 1)
                    {
                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle02;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg02, this.assignedDeviceNames.Count);

                        this.messageBoxService.ShowInformation(title, msg);
                    }
                    else
                    {
                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle03;
                        string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg03;

                        this.messageBoxService.ShowInformation(title, msg);
                    }
                }
                else if (this.setDeviceNamesCount > 0)
                {
                    // show the number of failed attempts
                    if (this.setDeviceNamesCount > 1)
                    {
                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle04;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg04, this.setDeviceNamesCount);

                        this.messageBoxService.ShowError(title, msg);
                    }
                    else
                    {
                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle05;
                        string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg05;

                        this.messageBoxService.ShowError(title, msg);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the name of station change.
        /// </summary>
        /// <param name="selectedDevice">The device.</param>
        private void ApplyDeviceNameChange(IPnInterfaceBase selectedDevice)
        {
            var selectedInterface = selectedDevice as PnInterface;
            var selectedPnDevice = selectedDevice as Device;

            // change the properties in the device, for the Mahis topology update
            if (!ParametrizationFailed)
            {
                if (this.Device != null)
                {
                    if (selectedInterface != null && selectedInterface.NameOfStation == this.Device.NameOfStation)
                    {
                        this.Device.NameOfStation = NameOfStation;
                    }

                    if (selectedPnDevice != null)
                    {
                        var pnInterface = this.Device.Interfaces.FirstOrDefault(p => p.NameOfStation == selectedPnDevice.NameOfStation);
                        if (pnInterface != null)
                        {
                            pnInterface.NameOfStation = NameOfStation;
                        }
                    }
                }

                if (selectedDevice != null)
                {
                    selectedDevice.NameOfStation = NameOfStation;
                }
            }
        }

        /// <summary>
        /// Sets the ip settings.
        /// </summary>
        private void SetIPSettings()
        {
            // proceed is reset here, so a declined or failed name step does not stop the IP step.
            this.proceed = true;

            // (1) set the ip settings
            if (this.SetIpAddress)
            {
                this.ValidateIPParameters();

                if (this.proceed)
                {
                    // The whole device is the target when no interface is selected or when it has
                    // at most one interface. Otherwise the selected interface is the target.
                    if (this.Device != null && (this.SelectedInterface == null || this.Device.Interfaces.Count <= 1))
                    {
                        this.selectedDevice = this.Device;
                    }
                    else
                    {
                        this.selectedDevice = this.SelectedInterface;
                    }

                    if (this.selectedDevice != null)
                    {
                        // The duplicate check only applies when the address actually changes.
                        // Keeping the current address never asks.
                        if (this.Topology.ContainsIP(this.IpAddress, this.selectedDevice) && (this.selectedDevice.IpAddress != this.IpAddress))
                        {
                            // show the warning message
                            string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle04;
                            string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg04;
                            MessageBoxResult result = this.messageBoxService.ShowQuestion(title, msg);

                            this.proceed = result == MessageBoxResult.Yes;
                            this.ParametrizationFailed = !proceed;
                        }

                        if (this.proceed && this.communicationManager != null)
                        {
                            // The name step's list is kept, because its AR query may finish
                            // after this one has started.
                            this.setDeviceNames = this.setDeviceNames ?? this.devices;
                            this.setApprovel = true;

                            // (2.1) set the event handler
                            this.communicationManager.ParallelCommunicationFinished += this.IpCommunicationManager_ParallelCommunicationFinished;
                            this.communicationManager.ParallelCommunicationFailure += this.IpCommunicationManager_ParallelCommunicationFailure;

                            // This ticket is separate from arTicket because the name handlers and
                            // the IP handlers can be subscribed to the same manager events at the
                            // same time. Each pair reacts only to its own ticket.
                            this.ipTicket = new CommunicationTicket();

                            // (2.2) determine the current arConnections without blocking the ui
                            this.communicationManager.GetDeviceArDataRecords(this.ipTicket, new List<IPnInterfaceBase>() { this.selectedDevice });

                            // (2.3) no further operation neccesary. All upcoming actions will be triggered by the above started AR process.
                            this.proceed = false;
                        }
                    }
                }

                // proceed is still true here only when no AR query was started, which happens when
                // there is no target or no communication manager.
                if (this.proceed)
                {
                    // complete or clear the string used in the view to show the complete configuration steps.
                    this.eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);
                    this.OnCloseWindow();
                }
            }
        }

        /// <summary>
        /// Handles the ParallelCommunicationFailure event of the communicationManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CommunicationFailureEventArgs"/> instance containing the event data.</param>
        private void IpCommunicationManager_ParallelCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // As in the name step, a failed AR query still goes on to SetIp, and Invoke holds the
            // raising thread until SetIp returns.
            this.dispatcher.Invoke(() =>
            {
                if (e.Ticket.Equals(this.ipTicket))
                {
                    this.communicationManager.ParallelCommunicationFinished -= this.IpCommunicationManager_ParallelCommunicationFinished;
                    this.communicationManager.ParallelCommunicationFailure -= this.IpCommunicationManager_ParallelCommunicationFailure;

                    this.SetIp();
                }
            });
        }

        /// <summary>
        /// Handles the ParallelCommunicationFinished event of the ScannerManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dorroro.Common.Events.CommunicationFinishedEventArgs"/> instance containing the event data.</param>
        private void IpCommunicationManager_ParallelCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            this.dispatcher.Invoke(() =>
            {
                if (e.Ticket.Equals(this.ipTicket) && (e.OperationType == Operation.GetDeviceArDataRecords))
                {
                    this.communicationManager.ParallelCommunicationFinished -= this.IpCommunicationManager_ParallelCommunicationFinished;
                    this.communicationManager.ParallelCommunicationFailure -= this.IpCommunicationManager_ParallelCommunicationFailure;

                    this.SetIp();
                }
            });
        }

        /// <summary>
        /// Sets the ip.
        /// </summary>
        private void SetIp()
        {
            if (this.selectedDevice != null)
            {
                try
                {
                    // check for dhcp settings
                    var mode = this.GetDhcpMode();

                    // This replaces the bound Gateway property, so ApplyIpChange and the dialog
                    // see 0.0.0.0. ValidateIPParameters ran before this, so the entered gateway
                    // must still parse even when the router is not used.
                    if (!this.UseRouter)
                    {
                        Gateway = "0.0.0.0";
                    }

                    // This uses the same approval rule as the name step. A device without
                    // controller connections, or a run where the warning was suppressed, is
                    // configured without asking.
                    if (!this.selectedDevice.ArConnections.Any() || !setApprovel)
                    {
                        this.SetIpAddressToInterface(this.selectedDevice, this.IpAddress, this.NetworkMask, this.Gateway, this.Permanent, this.UseDhcpSettings, mode, this.DhcpClientIdName);
                    }
                    else
                    {
                        // change the cursor to default
                        Mouse.OverrideCursor = null;

                        string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle05;
                        string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg05, this.selectedDevice.NameOfStation, this.selectedDevice.ChassisId);
                        var res = this.messageBoxService.ShowWarningQuestion(title, msg, true);

                        if (res.Result == MessageBoxResult.Yes)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;

                            // issue mahis 13995 - The Question dialog shows up every time for each controller networks, when they are connected to DORRORO and selected multiple
                            this.setApprovel = !res.IsChecked;
                            this.SetIpAddressToInterface(this.selectedDevice, this.IpAddress, this.NetworkMask, this.Gateway, this.Permanent, this.UseDhcpSettings, mode, this.DhcpClientIdName);
                        }
                        else
                        {
                            this.ParametrizationFailed = true;
                        }
                    }

                    // IP indication on the devices is stopped whether or not the request was sent.
                    this.deviceIndicationManager.StopIpIndicateDevices();

                    // complete or clear the string used in the view to show the complete configuration steps.
                    this.eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);
                }
                catch (DorroroException)
                {
                    string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle06;
                    string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg06, this.selectedDevice.ChassisId);
                    this.messageBoxService.ShowError(title, msg);
                    // A set ParametrizationFailed makes ApplyIpChange below leave the model
                    // unchanged.
                    this.ParametrizationFailed = true;
                }
                finally
                {
                    // change the cursor to default
                    Mouse.OverrideCursor = null;
                }

                // The local model is updated as soon as SetIp has finished. IpConfigFailedCallback
                // only reports errors later and never changes the model.
                this.ApplyIpChange(this.selectedDevice);

                // complete or clear the string used in the view to show the complete configuration steps.
                this.eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);

                this.OnCloseWindow();
            }
        }

        /// <summary>
        /// Procedure for the ipCommunicator timeout.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="error">Error code (0 if no error occurred).</param>
        private void IpConfigFailedCallback(Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase device, DcpErrors error)
        {
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                // Only errors are reported. IP requests are neither counted nor summarised.
                if (error != DcpErrors.NO_ERROR)
                {
                    // The device can be null here, so the message then shows an empty id.
                    string id = (device != null) ? device.ChassisId : string.Empty;
                    string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle06;
                    string msg = string.Format(Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg06, id);

                    this.messageBoxService.ShowError(title, msg);
                }
            }));
        }

        /// <summary>
        /// Applies the ip change.
        /// </summary>
        /// <param name="selectedDevice">The device.</param>
        private void ApplyIpChange(IPnInterfaceBase selectedDevice)
        {
            var selectedInterface = selectedDevice as PnInterface;
            var selectedPnDevice = selectedDevice as Device;

            // change the properties in the device, for the Mahis topology update
            if (!ParametrizationFailed)
            {
                if (this.Device != null)
                {
                    // Entries are matched by name of station. An interface with the device's name
                    // passes its IP values on to the device. A device target passes them on to the
                    // interface of the same name.
                    if (selectedInterface != null && selectedInterface.NameOfStation == this.Device.NameOfStation)
                    {
                        this.Device.IPAddress = this.IpAddress;
                        this.Device.NetworkMask = this.NetworkMask;
                        this.Device.GatewayIP = this.Gateway;
                    }

                    if (selectedPnDevice != null)
                    {
                        var pnInterface = this.Device.Interfaces.FirstOrDefault(p => p.NameOfStation == selectedPnDevice.NameOfStation);
                        if (pnInterface != null)
                        {
                            pnInterface.IpAddress = this.IpAddress;
                            pnInterface.NetworkMask = this.NetworkMask;
                            pnInterface.GatewayIp = this.Gateway;
                        }
                    }
                }

                // The target itself always gets the values, unless the parametrization failed.
                if (selectedDevice != null)
                {
                    selectedDevice.IpAddress = this.IpAddress;
                    selectedDevice.NetworkMask = this.NetworkMask;
                    selectedDevice.GatewayIp = this.Gateway;
                }
            }
        }

        private DhcpIdentificationType GetDhcpMode()
        {
            // MAC address is the default. A later check overrides an earlier one, so the
            // precedence is ClientId over DeviceName over MacAddress. For example, with both
            // DhcpDeviceName and DhcpClientId set, ClientId is sent.
            DhcpIdentificationType mode = DhcpIdentificationType.MacAddress;

            if (this.DhcpDeviceName)
            {
                mode = DhcpIdentificationType.DeviceName;
            }

            if (this.DhcpClientId)
            {
                mode = DhcpIdentificationType.ClientId;
            }

            return mode;
        }

        /// <summary>
        /// Validates the ip parameters.
        /// </summary>
        private void ValidateIPParameters()
        {
            // All four checks always run, even after one fails, so the user can see several
            // warnings in a row. Any failure leaves proceed false for SetIPSettings.
            if (!ValidateIPAddress(this.IpAddress))
            {
                string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle01;
                string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg01;
                this.messageBoxService.ShowWarning(title, msg);
                this.proceed = false;
            }

            if (!this.ValidateSubnetMask())
            {
                string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle02;
                string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg02;
                this.messageBoxService.ShowWarning(title, msg);
                this.proceed = false;
            }

            if (this.NetworkMask == "0.0.0.0")
            {
                string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle06;
                string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg06;
                var result = this.messageBoxService.ShowWarningQuestion(title, msg, false);

                if (result.Result == MessageBoxResult.No)
                {
                    this.proceed = false;
                }
            }

            if (!ValidateIPAddress(this.Gateway))
            {
                string title = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle03;
                string msg = Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg03;
                this.messageBoxService.ShowWarning(title, msg);
                this.proceed = false;
            }
        }

        /// <summary>
        /// validates a ipv4 address
        /// </summary>
        /// <param name="ip">the ip parameter</param>
        /// <returns>true, if it is a valid ipAddress</returns>
        private static bool ValidateIPAddress(string ip)
        {
            return !string.IsNullOrEmpty(ip) && IPAddress.TryParse(ip, out _);
        }
        
        /// <summary>
        /// Validates the subnet mask.
        /// </summary>
        /// <returns>Returns, if the subnet mask is valid.</returns>
        private bool ValidateSubnetMask()
        {
            // These are the only octet values a gap-free mask can hold. The "0+" lets a zero octet
            // also be written as 00 or 000.
            string allowOctetVal = "(255|254|252|248|240|224|192|128|0+)";
            string start = "(255\\.)";
            var isValid = new Regex("^((" + start + "{3}" + allowOctetVal + ")|(" + start + "{2}" + allowOctetVal + "\\.0+)|(" + start + allowOctetVal + "(\\.0+){2})|(" + allowOctetVal + "(\\.0+){3}))$");

            return isValid.IsMatch(this.NetworkMask);
        }

        /// <summary>
        /// Checks the notation of the subnet mask. Puts 255.255.255.0 into the textbox if only "0.0.0.0" is detected.
        /// </summary>
        private void CheckSubnetMask()
        {
            if (this.NetworkMask == "0.0.0.0")
            {
                this.NetworkMask = "255.255.255.0";
            }
        }

        /// <summary>
        /// Called when [close window].
        /// </summary>
        private void OnCloseWindow()
        {
            if (this.CloseWindow != null)
            {
                this.CloseWindow(this, new EventArgs());
            }
        }

        /// <summary>
        /// This method filter all devices according to the filter options.
        /// </summary>
        private void FilterConfigurationEntries()
        {
            // ConfiguredDevices must be set before this runs, because it is enumerated without a
            // null check.
            IEnumerable<Device> configuredDevices = null;
            if (this.Filter)
            {
                // Filtering reads Device and Topology, so both must be set before Filter is turned
                // on.
                configuredDevices = this.configuredDevices.Where(this.SearchFilteredDevices);
            }
            else
            {
                configuredDevices = this.ConfiguredDevices;
            }

            this.ConfigurationEntries = new List<DeviceViewModel>();
            foreach (var configuredDevice in configuredDevices)
            {
                this.ConfigurationEntries.Add(new DeviceViewModel(configuredDevice));
            }

            this.OnPropertyChanged("ConfigurationEntries");
        }

        /// <summary>
        /// This method filters device list by criteria ips
        /// </summary>
        /// <param name="dev">device object</param>
        /// <returns>True, if in configuration mode and false if filter is aplied</returns>
        private bool SearchFilteredDevices(Device dev)
        {
            // Make Correct Filtering. Configuration dialog may only
            // show devices with correct role and device type and that which are not already used
            var bIds = dev.DeviceID == this.device.DeviceID || dev.DeviceID == 0;
            var bType = dev.DeviceType == this.device.DeviceType || string.IsNullOrEmpty(dev.DeviceType);
            var bRole = dev.Role == this.device.Role || dev.Role == DeviceRole.Unspecified;
            var bNameOfStation = !this.Topology.ContainsDeviceName(dev.NameOfStation);

            // A device is offered only when all four conditions hold. An ID of 0, an empty type or
            // an Unknown role counts as a match, while a name already present in the topology
            // excludes the device.
            bool[] retVal = { bIds, bType, bRole, bNameOfStation };
            return retVal.All(p => p.Equals(true));
        }

        /// <summary>
        /// Called when [configuration finished].
        /// </summary>
        private void OnConfigurationFinished()
        {
            EventHandler<EventArgs> handler = this.ConfigurationFinished;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion
    }
}
