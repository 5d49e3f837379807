/*
 * Drives a dialog that writes a new station name and/or new IP settings to network devices, either
 * to one target (a device or one of its interfaces) or to a list of DeviceConfiguration entries.
 * Set and SetAll check the inputs and ask the user about duplicate or empty names and duplicate
 * addresses. They then ask the communication manager to read AR data records, tagging each request
 * with its own ticket. When the matching finished or failure event arrives on the UI dispatcher,
 * SetName or SetIp performs the actual write. The shared flags proceed, ParametrizationFailed and
 * setApprovel carry each step's outcome to the next. Results go out through the
 * UpdateConfiguration event and the CloseWindow and ConfigurationFinished events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Exceptions;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Services;
using Dorroro.Gui.Common.Services.Events;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.ViewModels;
using Mouse = System.Windows.Input.Mouse;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    /// <summary>
    ///   The view model for the device configuration dialog.
    /// </summary>
    public class DeviceConfigurationViewModel : ViewModelBase
    {
        #region Fields ############################################################################
        /// <summary>
        /// Each command is built on first read of its getter and cached here, so later reads return
        /// the same RelayCommand instance.
        /// </summary>
        private ICommand setCommand;
        private ICommand cancelCommand;
        private ICommand checkMaskCommand;
        private ICommand setAllCommand;

        /// <summary>
        /// A single target arrives either as a whole device or as one of its interfaces. Set tries
        /// SelectedInterface first, while SetIPSettings picks between the two by how many
        /// interfaces the device has.
        /// </summary>
        private IDevice device;
        private IPnInterface selectedInterface;

        /// <summary>
        /// These edit values are bound to the dialog. GetParametersFromDevice fills them from a
        /// target, and SetName, SetIp, ApplyDeviceNameChange and ApplyIpChange write them back out.
        /// </summary>
        private string nameOfStation;
        private string ipAddress;
        private string networkMask;
        private string gateway;

        /// <summary>
        /// These choose which operations run. SetDeviceNames does nothing unless setNameOfStation
        /// is true, and SetIPSettings does nothing unless setIpAddress is true.
        /// </summary>
        private bool setIpAddress;
        private bool setNameOfStation;

        private bool useStaticIp;
        private bool useDhcpSettings;

        /// <summary>
        /// GetDhcpMode reduces these flags to one DhcpIdentificationType. The client ID flag
        /// overrides the device name flag, and the MAC flag on its own leaves the result at
        /// NonOccupied.
        /// </summary>
        private bool dhcpMacAddress;
        private bool dhcpDeviceName;
        private bool dhcpClientId;

        /// <summary>
        /// dhcpClientIdName is read straight from this field when calling ConfigureIPAddress.
        /// permanent is passed to both the name and IP writes, and a false useRouter makes SetIp
        /// replace the gateway with 0.0.0.0.
        /// </summary>
        private string    dhcpClientIdName;
        private bool      permanent;
        private bool      useRouter;

        /// <summary>
        /// configuredDevices is the source list for ConfigurationEntries, and filter chooses
        /// whether SearchFilteredDevices narrows it. Choosing an entry into selectedDeviceConf
        /// copies that entry's values into the edit fields.
        /// </summary>
        private bool                         filter;
        private IEnumerable<Domain.Device>   configuredDevices;
        private Domain.Device                selectedDeviceConf;

        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// proceed is shared by Set, SetAll, SetDeviceNames, SetIPSettings and SetName. Each step
        /// clears it when the user declines, when validation fails, or when it hands work to an
        /// asynchronous AR read. A cleared flag means the synchronous caller should not treat the
        /// work as done.
        /// </summary>
        private bool                        proceed;
        private bool                        parametrizationFailed;

        /// <summary>
        /// The communication manager may be null. Both the name path and the IP path check for that
        /// and then skip the AR read entirely.
        /// </summary>
        private readonly ICommunicationManager             communicationManager;
        /// <summary>
        /// This dispatcher is captured from the thread running the constructor. The view model must
        /// therefore be built on the UI thread, so that Invoke and BeginInvoke in the handlers and
        /// callbacks run there.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher dispatcher;

        /// <summary>
        /// devices backs the Devices property. setApprovel is set to true each time a name or IP
        /// communication starts, which means the user must still approve changes to devices with
        /// active AR connections. After a Yes, it becomes the inverse of the dialog's checkbox, so
        /// ticking the box suppresses further prompts in that batch.
        /// </summary>
        private List<DeviceConfiguration>   devices;
        private bool                        setApprovel;

        /// <summary>
        /// setDeviceNames keeps the list given to SetDeviceNames, because SetName and the name
        /// callback run later and must find its entries. assignedDeviceNames collects the entries
        /// whose write callback reported Ok; it is cleared at the start of each name run.
        /// </summary>
        private List<DeviceConfiguration>   setDeviceNames;
        private readonly List<DeviceConfiguration> assignedDeviceNames;

        /// <summary>
        /// These are the old configurations whose name actually changes. Only these are sent to
        /// GetDeviceArDataRecords before the names are written.
        /// </summary>
        private List<IPnInterfaceBase>      setDevices;

        private bool logResults;

        /// <summary>
        /// This holds only the online interfaces of the current Device. GetParametersFromDevice
        /// rebuilds it each time an IDevice is loaded.
        /// </summary>
        private ObservableCollection<IPnInterface> interfaces;

        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// This is the target of the IP change, chosen in SetIPSettings. It is kept in a field
        /// because SetIp runs later, from the AR read handlers.
        /// </summary>
        private IPnInterfaceBase selectedDevice;

        private string warningMessage;

        /// <summary>
        /// The name callback increments responseCount. When it equals setDeviceNamesCount, the
        /// number of ConfigureNameOfStation calls issued, the summary is shown. For example, with
        /// three writes, the third callback triggers the summary.
        /// </summary>
        private bool showFeedback;
        private int  responseCount;
        private int  setDeviceNamesCount;

        /// <summary>
        /// This is a System.Timers.Timer with a 1000 ms interval. Its Elapsed event fires on a pool
        /// thread and repeats until ShowFeedbackMessage stops it. It shows the summary even if some
        /// write callbacks never arrive.
        /// </summary>
        private readonly System.Timers.Timer feedbackTimer;

        /// <summary>
        /// Name and IP requests raise the same manager events, so each handler compares the event's
        /// ticket with its own. This ignores completions that belong to the other path or to other
        /// callers.
        /// </summary>
        private CommunicationTicket arTicket;

        private CommunicationTicket ipTicket;

        private readonly IDeviceIndicationManager deviceIndicationManager;
        #endregion

        #region Constructors & Destructor #########################################################
        /// <summary>
        ///   Initializes a new instance of the <see cref="DeviceConfigurationViewModel" /> class.
        /// </summary>
        public DeviceConfigurationViewModel (ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager)
        {
            // get window dispatcher
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // load default values
            NameOfStation = string.Empty;
            // These are the defaults: the name change is on, the IP change is off, changes are
            // written permanently, and DHCP identifies by MAC address.
            SetNameOfStation = true;
            SetIpAddress = false;
            UseStaticIp = true;
            UseDhcpSettings = false;
            Permanent = true;
            DhcpMacAddress = true;

            // remember parameters
            this.communicationManager = communicationManager;

            WarningMessage = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningMessage;

            // get service locator and datacontext services
            messageBoxService = ServiceLocator.Current.GetInstance<IMessageBoxService>();
            // Both services come from the global ServiceLocator, so the container must be
            // configured before any instance is built. The aggregator is used to publish
            // UpdateConfiguration after each write.
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

            // initialize fields
            assignedDeviceNames = new List<DeviceConfiguration>();

            // initialize timer
            feedbackTimer = new System.Timers.Timer(1000);
            // The handler is attached once for the instance's lifetime. The timer is not started
            // here; StartFeedbackTimer starts it when the first name write is issued.
            feedbackTimer.Elapsed += FeedbackTimer_Elapsed;

            // remember parameters
            this.deviceIndicationManager = deviceIndicationManager;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DeviceConfigurationViewModel" /> class.
        /// </summary>
        public DeviceConfigurationViewModel(IPnInterfaceBase device, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager)
            : this(communicationManager, deviceIndicationManager)
        {
            // An interface becomes SelectedInterface, and any other object is cast to IDevice. A
            // non-null object implementing neither throws InvalidCastException here.
            var pnInterface = device as IPnInterface;
            if (pnInterface != null)
            {
                SelectedInterface = pnInterface;
            }
            else
            {
                // The Device setter loads the device's values. It then also assigns the first
                // online interface to SelectedInterface, and that interface's values then
                // overwrite the four edit fields.
                Device = (IDevice) device;
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DeviceConfigurationViewModel" /> class.
        /// </summary>
        public DeviceConfigurationViewModel(List<DeviceConfiguration> devices, Topology topology, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager)
            : this(communicationManager, deviceIndicationManager)
        {
            // The list is the input for SetAll. No single target is set here, so Device and
            // SelectedInterface stay null.
            Devices = devices;
            Topology = topology;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DeviceConfigurationViewModel" /> class.
        /// </summary>
        public DeviceConfigurationViewModel(IPnInterfaceBase device, Topology topology, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager)
            : this(communicationManager, deviceIndicationManager)
        {
            // SetDeviceNames, SetIPSettings and SearchFilteredDevices call into Topology for
            // duplicate checks. Topology must therefore be set before names or addresses are
            // written.
            Topology = topology;

            var pnInterface = device as IPnInterface;
            if (pnInterface != null)
            {
                SelectedInterface = pnInterface;
            }
            else
            {
                Device = (IDevice) device;
            }
        }
        #endregion

        #region Events ############################################################################
        /// <summary>
        ///   Occurs when the dialog should be closed.
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;

        /// <summary>
        ///   Occurs when the configuration process is fininshed.
        /// </summary>
        public event EventHandler<EventArgs> ConfigurationFinished;
        #endregion

        #region Commands ##########################################################################
        /// <summary>
        ///   Gets the set command.
        /// </summary>
        public ICommand SetCommand
        {
            // The command parameter is ignored. Set applies the edit fields to the single target.
            get { return setCommand ?? (setCommand = new RelayCommand(p => this.Set())); }
        }

        /// <summary>
        ///   Gets the set all command.
        /// </summary>
        public ICommand SetAllCommand
        {
            // SetAll applies the name and IP settings using the Devices list instead of a single
            // target.
            get { return setAllCommand ?? (setAllCommand = new RelayCommand(p => this.SetAll())); }
        }

        /// <summary>
        ///   Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            // Cancel only raises CloseWindow; no device is touched.
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(p => this.OnCloseWindow())); }
        }

        /// <summary>
        ///   Gets the check mask command.
        /// </summary>
        public ICommand CheckMaskCommand
        {
            // CheckMaskCommand replaces an unset mask with a class C default, as done in
            // CheckSubnetMask.
            get { return checkMaskCommand ?? (checkMaskCommand = new RelayCommand(p => this.CheckSubnetMask())); }
        }
        #endregion

        #region Properties ########################################################################
        /// <summary>
        ///   Gets or sets warnign message which should be displayed.
        /// </summary>
        /// <value>
        ///   The warningMessage.
        /// </value>
        public string WarningMessage
        {
            get { return warningMessage; }
            set
            {
                warningMessage = value;
                OnPropertyChanged("WarningMessage");
            }
        }

        /// <summary>
        ///   Gets or sets the device.
        /// </summary>
        public IDevice Device
        {
            get { return device; }
            set
            {
                // The change notification is raised before the load. The load may in turn replace
                // SelectedInterface, Interfaces and all four edit fields.
                device = value;
                OnPropertyChanged("Device");
                GetParametersFromDevice(device);
            }
        }

        /// <summary>
        ///   Gets or sets the selected interface.
        /// </summary>
        public IPnInterface SelectedInterface
        {
            get { return selectedInterface; }
            set
            {
                selectedInterface = value;
                OnPropertyChanged("SelectedInterface");
                // Choosing an interface loads its name, address, mask and gateway into the edit
                // fields. These are the values Set and SetIp later use.
                GetParametersFromDevice(selectedInterface);
            }
        }

        /// <summary>
        ///   Gets or sets the communication control.
        /// </summary>
        public ObservableCollection<IPnInterface> Interfaces
        {
            get { return interfaces; }
            set
            {
                interfaces = value;
                OnPropertyChanged("Interfaces");
            }
        }

        /// <summary>
        ///   Gets or sets the list of devices for name assignment.
        /// </summary>
        public List<DeviceConfiguration> Devices
        {
            get { return devices; }
            set
            {
                // The list reference is stored as given. SetName later writes
                // ParametrizationFailed onto its entries, so the caller sees each entry's outcome.
                devices = value;
                OnPropertyChanged("Devices");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to show device feedback.
        /// </summary>
        /// <value>
        ///   <c>true</c> if device devices should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFeedback
        {
            get { return showFeedback; }
            set
            {
                // When this is false, the "nothing to change" notice and the success and failure
                // summaries are suppressed. Per-device error boxes are still shown.
                showFeedback = value;
                OnPropertyChanged("ShowFeedback");
            }
        }

        /// <summary>
        ///   Gets or sets the topology.
        /// </summary>
        public Topology Topology { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether to log results.
        /// </summary>
        public bool LogResults
        {
            get { return logResults; }
            set
            {
                logResults = value;
                OnPropertyChanged("LogResults");
            }
        }

        #region Name of Station ---------------------------------------------------------------------
        /// <summary>
        ///   Gets or sets the name of station.
        /// </summary>
        public string NameOfStation
        {
            get { return nameOfStation; }
            set
            {
                // Besides user input, SetDeviceNames resets this to the requested name when the
                // user declines a duplicate or empty name. ApplyDeviceNameChange copies it into
                // the model objects.
                nameOfStation = value;
                OnPropertyChanged("NameOfStation");
            }
        }
        #endregion

        #region IP Address --------------------------------------------------------------------------
        /// <summary>
        ///   Gets or sets the IP address.
        /// </summary>
        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                // ValidateIPParameters checks this with IPAddress.TryParse before any IP write.
                ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        ///   Gets or sets the subnet mask.
        /// </summary>
        public string NetworkMask
        {
            get { return networkMask; }
            set
            {
                networkMask = value;
                OnPropertyChanged("NetworkMask");
            }
        }

        /// <summary>
        ///   Gets or sets the gateway.
        /// </summary>
        public string Gateway
        {
            get { return gateway; }
            set
            {
                gateway = value;
                OnPropertyChanged("Gateway");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to set IP address.
        /// </summary>
        public bool SetIpAddress
        {
            get { return setIpAddress; }
            set
            {
                setIpAddress = value;
                OnPropertyChanged("SetIpAddress");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to set name of station.
        /// </summary>
        public bool SetNameOfStation
        {
            get { return setNameOfStation; }
            set
            {
                setNameOfStation = value;
                OnPropertyChanged("SetNameOfStation");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to set static IP address.
        /// </summary>
        public bool UseStaticIp
        {
            get { return useStaticIp; }
            set
            {
                useStaticIp = value;
                OnPropertyChanged("UseStaticIp");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to use DHCP.
        /// </summary>
        public bool UseDhcpSettings
        {
            get { return useDhcpSettings; }
            set
            {
                // This is passed unchanged as the DHCP flag to ConfigureIPAddress. GetDhcpMode
                // does not read it.
                useDhcpSettings = value;
                OnPropertyChanged("UseDhcpSettings");
            }
        }
        #endregion

        #region DHCP Options ------------------------------------------------------------------------
        /// <summary>
        ///   Gets or sets a value indicating whether to identify device by MAC address.
        /// </summary>
        public bool DhcpMacAddress
        {
            get { return dhcpMacAddress; }
            set
            {
                dhcpMacAddress = value;
                OnPropertyChanged("DhcpMacAddress");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to identify device by device name.
        /// </summary>
        public bool DhcpDeviceName
        {
            get { return dhcpDeviceName; }
            set
            {
                dhcpDeviceName = value;
                OnPropertyChanged("DhcpDeviceName");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to identify device by client ID.
        /// </summary>
        public bool DhcpClientId
        {
            get { return dhcpClientId; }
            set
            {
                // When this is true, GetDhcpMode returns ClientId even if DhcpDeviceName is also
                // true.
                dhcpClientId = value;
                OnPropertyChanged("DhcpClientId");
            }
        }

        /// <summary>
        ///   Gets or sets the client id name.
        /// </summary>
        public string DhcpClientIdName
        {
            get { return dhcpClientIdName; }
            set
            {
                dhcpClientIdName = value;
                OnPropertyChanged("DhcpClientIdName");
            }
        }
        #endregion

        #region Other Options -----------------------------------------------------------------------
        /// <summary>
        ///   Gets or sets a value indicating whether to set configuration permanently (Flash).
        /// </summary>
        public bool Permanent
        {
            get { return permanent; }
            set
            {
                // This is passed to both ConfigureNameOfStation and ConfigureIPAddress.
                permanent = value;
                OnPropertyChanged("Permanent");
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether to use router.
        /// </summary>
        public bool UseRouter
        {
            get { return useRouter; }
            set
            {
                // This is read only in SetIp, after validation, to decide whether to clear the
                // gateway.
                useRouter = value;
                OnPropertyChanged("UseRouter");
            }
        }
        #endregion

        #region Filter
        /// <summary>
        ///   Gets or sets a value indicating whether to filter configuration entries.
        /// </summary>
        public bool Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                OnPropertyChanged("Filter");

                // Toggling the filter rebuilds ConfigurationEntries at once. With the filter on,
                // each entry is compared against Device.
                FilterConfigurationEntries();
            }
        }
        #endregion

        #region Validation --------------------------------------------------------------------------
        /// <summary>
        ///   Gets or sets the state which indicates whether device configuration failed.
        /// </summary>
        public bool ParametrizationFailed
        {
            get { return parametrizationFailed; }
            set
            {
                // Set, SetDeviceNames, SetName, SetIPSettings and SetIp all write this flag. Its
                // value decides whether ApplyDeviceNameChange and ApplyIpChange update the model.
                parametrizationFailed = value;
                OnPropertyChanged("ParametrizationFailed");
            }
        }
        #endregion

        #region Configuration entries
        /// <summary>
        ///   Gets or sets the configured devices.
        /// </summary>
        public IEnumerable<Domain.Device> ConfiguredDevices
        {
            get { return configuredDevices; }
            set
            {
                // No change notification is raised for this property itself;
                // FilterConfigurationEntries raises one for ConfigurationEntries. The value must
                // not be null, because the filter enumerates it.
                configuredDevices = value;
                FilterConfigurationEntries();
            }
        }

        /// <summary>
        ///   Gets or sets the configuration entries.
        /// </summary>
        public List<DeviceViewModel> ConfigurationEntries { get; set; }

        /// <summary>
        ///   Gets or sets the selected device configuration.
        /// </summary>
        public Domain.Device SelectedDeviceConf
        {
            get { return selectedDeviceConf; }
            set
            {
                selectedDeviceConf = value;
                OnPropertyChanged("SelectedDeviceConf");
                // Choosing a configuration entry copies its name, address, mask and gateway into
                // the edit fields, in the same way a target does.
                GetParametersFromDevice(selectedDeviceConf);
            }
        }
        #endregion
        #endregion

        #region Methods ###########################################################################
        #region Private methods ----------------------------------------------------------------------

        #region GetParametersFromDevice  
        /// <summary>
        ///   Gets the parameters from device.
        /// </summary>
        private void GetParametersFromDevice(IPnInterfaceBase device)
        {
            // A null target leaves every edit field as it was.
            if (device != null)
            {
                NameOfStation = device.DeviceName;
                IpAddress = device.IpAddress;
                NetworkMask = device.NetworkMask;
                Gateway = device.GatewayIp;

                // For a whole device, the interface list is replaced before the selection.
                // Assigning SelectedInterface re-enters this method with the interface, which
                // overwrites the four fields with the interface's values. If no interface is
                // online, SelectedInterface becomes null, the nested call does nothing, and the
                // device's own values remain.
                if (device is IDevice)
                {
                    var d = device as IDevice;
                    Interfaces = new ObservableCollection<IPnInterface>();

                    SelectedInterface = d.Interfaces.FirstOrDefault(p => p.IsOnline);

                    foreach (var pnInterface in d.Interfaces)
                    {
                        if (pnInterface.IsOnline)
                        {
                            Interfaces.Add(pnInterface);
                        }
                    }
                }
            }
        }
        #endregion

        #region Set
        /// <summary>
        ///   Sets the device parameters.
        /// </summary>
        private void Set()
        {
            try
            {
                // The failure flag is cleared before the run, so a failure from an earlier attempt
                // does not block ApplyDeviceNameChange or ApplyIpChange.
                ParametrizationFailed = false;

                // set NameOfStation
                Domain.Device dev = new Domain.Device {DeviceName = this.NameOfStation};
                IPnInterfaceBase oldDevice;

                // The interface takes precedence, so with both set, the name is written to the
                // interface rather than to the device.
                if (SelectedInterface != null)
                {
                    oldDevice = SelectedInterface;
                }
                else
                {
                    oldDevice = Device;
                }

                if (oldDevice != null)
                {
                    // The live target is paired with a bare Domain.Device that carries only the
                    // new name. That is all SetDeviceNames compares.
                    var devices = new List<DeviceConfiguration>
                    {
                        new DeviceConfiguration(oldDevice, dev)
                    };

                    // SetDeviceNames may only start an asynchronous AR read and return.
                    // SetIPSettings then runs immediately after, without waiting for the names to
                    // be written.
                    SetDeviceNames(devices);

                    // set ip address
                    SetIPSettings();
                }

                // The window closes once both steps return, whatever proceed says. Only a
                // NetscannerException escaping them keeps it open and shows the error instead.
                OnCloseWindow();
            }
            catch (NetscannerException)
            {
                ShowParametrizationFailedErrorMessage();
                ParametrizationFailed = true;
            }
        }

        /// <summary>
        ///   Shows a device parametrization failed error message.
        /// </summary>
        private void ShowParametrizationFailedErrorMessage()
        {
            string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorMsgTitle;
            // Device is named first here, and SelectedInterface is used only when Device is null.
            // With neither set, the message gets an empty chassis ID.
            IPnInterfaceBase failedDevice = Device ?? (IPnInterfaceBase) SelectedInterface;
            string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorMessage, failedDevice != null ? failedDevice.ChassisId : string.Empty);

            messageBoxService.ShowError(caption, text);
        }
        #endregion

        #region SetAll
        /// <summary>
        ///   Sets the device parameters.
        /// </summary>
        private void SetAll()
        {
            try
            {
                // proceed starts as true so the finally block closes the window unless a later
                // step clears it.
                proceed = true;
                ParametrizationFailed = false;

                // set device name
                if (Devices != null)
                {
                    SetDeviceNames(Devices);

                    // set ip address
                    SetIPSettings();
                }

                // Returning inside try still runs the finally block, so the close decision is made
                // there in every case.
                return;
            }
            catch (NetscannerException)
            {
                ShowParametrizationFailedErrorMessage();
                ParametrizationFailed = true;
            }
            finally
            {
                // SetIPSettings sets proceed to true at its start. The value tested here is
                // therefore the one left by SetIPSettings, or by the step that threw, not by
                // SetDeviceNames.
                if (proceed)
                {
                    OnCloseWindow();
                }
            }
        }
        #endregion

        #region SetDeviceNames
        /// <summary>
        ///   Sets the device names.
        /// </summary>
        private void SetDeviceNames(List<DeviceConfiguration> devices)
        {
            // The flags are reset per call, so an earlier decline or failure does not carry into
            // this run.
            proceed = true;
            ParametrizationFailed = false;

            // With the name change off, the method does nothing and proceed stays true.
            if (SetNameOfStation)
            {
                // Per-run state is reset here so that counts and successes from an earlier run
                // cannot satisfy the callback's responseCount == setDeviceNamesCount check.
                setDevices = new List<IPnInterfaceBase>();
                assignedDeviceNames.Clear();

                responseCount = 0;
                setDeviceNamesCount = 0;

                foreach (var device in devices)
                {
                    // Entries that cannot be configured are skipped here; SetName later marks them
                    // as failed.
                    if (device.IsConfigurationPossible)
                    {
                        // check if name of station is already set to another device
                        if (device.OldConfiguration.DeviceName != device.NewConfiguration.DeviceName)
                        {
                            // Topology is asked whether the new name is already in use, with the
                            // old configuration passed along. Answering No restores the requested
                            // name and marks the failure. Nothing in the loop sets proceed back to
                            // true, so no later entry is queued either.
                            if (Topology.ContainsDeviceName(device.NewConfiguration.DeviceName, device.OldConfiguration))
                            {
                                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle01;
                                string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg01, device.NewConfiguration.DeviceName);

                                if (messageBoxService.ShowQuestion(caption, text) == MessageBoxResult.No)
                                {
                                    NameOfStation = device.NewConfiguration.DeviceName;
                                    ParametrizationFailed = true;
                                    proceed = false;
                                }
                            }
                        }

                        // An empty new name gets its own confirmation. Answering No aborts in the
                        // same way as a declined duplicate.
                        if (string.IsNullOrEmpty(device.NewDeviceName))
                        {
                            string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle02;
                            string teambox = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg02, device.OldConfiguration.ChassisId);

                            if (messageBoxService.ShowQuestion(caption, teambox) == MessageBoxResult.No)
                            {
                                NameOfStation = device.NewConfiguration.DeviceName;
                                ParametrizationFailed = true;
                                proceed = false;
                            }
                        }

                        // Only entries that are still allowed to proceed and whose name really
                        // changes are queued for the AR read.
                        if (proceed && !device.OldDeviceName.Equals(device.NewDeviceName))
                        {
                            setDevices.Add(device.OldConfiguration);
                        }
                    }
                }

                // If nothing is queued, the user may get a notice and proceed is cleared. No
                // communication starts, so SetName and ConfigurationFinished do not run for this
                // call.
                if (!setDevices.Any())
                {
                    if (ShowFeedback)
                    {
                        string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle01;
                        string infoBoxMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg01;

                        messageBoxService.ShowInformation(caption, infoBoxMsg);
                    }

                    proceed = false;
                }

                // This hands off to the asynchronous path. The list is kept for SetName, approval
                // is required again, the handlers are subscribed before the request so its
                // completion cannot be missed, and proceed is cleared so the caller does not treat
                // the names as written.
                if (proceed && communicationManager != null)
                {
                    setDeviceNames = devices;
                    setApprovel = true;

                    // start communication
                    arTicket = new CommunicationTicket();
                    communicationManager.ParallelCommunicationFinished += CommunicationManager_ParallelCommunicationFinished;
                    communicationManager.ParallelCommunicationFailure += CommunicationManager_ParallelCommunicationFailure;
                    communicationManager.GetDeviceArDataRecords(arTicket, setDevices);

                    proceed = false;
                }
            }
        }

        /// <summary>
        /// Handles the ParallelCommunicationFailure event of the CommunicationManager control.
        /// </summary>
        private void CommunicationManager_ParallelCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // Invoke runs the block synchronously on the UI dispatcher. A failed AR read still
            // goes on to SetName, so the names are written, and each device's current
            // ArConnections decide whether a prompt appears.
            dispatcher.Invoke(new Action(() =>
                                         {
                                             // Both handlers are removed before SetName, so one
                                             // request leads to exactly one SetName run, whichever
                                             // event arrives first.
                                             if (e.Ticket.Equals(arTicket))
                                             {
                                                 // unsubscribe events
                                                 communicationManager.ParallelCommunicationFinished -= CommunicationManager_ParallelCommunicationFinished;
                                                 communicationManager.ParallelCommunicationFailure -= CommunicationManager_ParallelCommunicationFailure;

                                                 SetName();
                                             }
                                         }));
        }

        /// <summary>
        /// Handles the ParallelCommunicationFinished event of the CommunicationManager control.
        /// </summary>
        private void CommunicationManager_ParallelCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            dispatcher.Invoke(new Action(() =>
                                         {
                                             // The operation type must also be ArDataRead, so a
                                             // completion with the same ticket for another
                                             // operation is ignored.
                                             if (e.Ticket.Equals(arTicket) && e.OperationType == Operation.ArDataRead)
                                             {
                                                 // unsubscribe events
                                                 communicationManager.ParallelCommunicationFinished -= CommunicationManager_ParallelCommunicationFinished;
                                                 communicationManager.ParallelCommunicationFailure -= CommunicationManager_ParallelCommunicationFailure;

                                                 SetName();
                                             }
                                         }));
        }
        
        private void SetName()
        {
            // One delegate serves every write in this run; each write reports back through
            // DeviceNameFailedCallback.
            DcpCallback callback = DeviceNameFailedCallback;

            // The loop goes over the full stored list, not setDevices, so every entry is checked
            // again and gets its own ParametrizationFailed result.
            foreach (DeviceConfiguration device in setDeviceNames)
            {
                if (device.IsConfigurationPossible)
                {
                    // The flag is reset per configurable entry, so the value copied onto the entry
                    // below reflects only that entry's outcome.
                    ParametrizationFailed = false;

                    try
                    {
                        if (!device.OldDeviceName.Equals(device.NewDeviceName))
                        {
                            // A wait cursor is shown during the write, and the finally block
                            // always clears it.
                            Mouse.OverrideCursor = Cursors.Wait;

                            if (device.OldConfiguration != null)
                            {
                                // With active AR connections and approval still required, the user
                                // gets a warning with a checkbox. Answering No skips the device
                                // without marking it failed.
                                if (device.OldConfiguration.ArConnections.Any() && setApprovel)
                                {
                                    Mouse.OverrideCursor = null;

                                    string approvelCaption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle03;
                                    string approvelText = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg03, device.OldDeviceName, device.OldConfiguration.ChassisId);

                                    DorroroMessageBoxResult result = messageBoxService.ShowWarningQuestion(approvelCaption, approvelText, true);

                                    if (result.Result == MessageBoxResult.Yes)
                                    {
                                        Mouse.OverrideCursor = Cursors.Wait;

                                        // Ticking the checkbox sets setApprovel to false, so later
                                        // devices in this batch with AR connections are written
                                        // without asking.
                                        setApprovel = !result.IsChecked;
                                        device.OldConfiguration.ConfigureNameOfStation(device.NewDeviceName, Permanent, callback);
                                        // This counts the writes actually issued.
                                        // DeviceNameFailedCallback compares it with the number of
                                        // responses.
                                        setDeviceNamesCount++;
                                        // The first write starts the one-second fallback
                                        // countdown. Later calls do nothing while the timer is
                                        // running.
                                        StartFeedbackTimer();
                                    }
                                }
                                else
                                {
                                    device.OldConfiguration.ConfigureNameOfStation(device.NewDeviceName, Permanent, callback);
                                    setDeviceNamesCount++;
                                    StartFeedbackTimer();
                                }
                            }
                        }

                        // proceed is overwritten per entry, so the last configurable entry decides
                        // whether the window closes. For example, if A fails and B then succeeds,
                        // proceed ends up true.
                        proceed = true;
                    }
                    catch (ValidationException ex)
                    {
                        // ValidationException reports the exception's message, while the two
                        // catches below report only the chassis ID of the old configuration.
                        proceed = false;
                        ParametrizationFailed = true;

                        string validationCaption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle02;
                        string validationText = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg02, ex.Message);

                        messageBoxService.ShowError(validationCaption, validationText);
                    }
                    catch (NetscannerException)
                    {
                        proceed = false;
                        ParametrizationFailed = true;

                        string errorCaption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                        string errorText = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, device.OldConfiguration.ChassisId);

                        messageBoxService.ShowError(errorCaption, errorText);
                    }
                    catch (DorroroException)
                    {
                        proceed = false;
                        ParametrizationFailed = true;

                        string errorCaption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                        string errorText = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, device.OldConfiguration.ChassisId);

                        messageBoxService.ShowError(errorCaption, errorText);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
                else
                {
                    // Entries that cannot be configured are always reported as failed on the entry
                    // itself.
                    device.ParametrizationFailed = true;
                }

                if (device.IsConfigurationPossible)
                {
                    // This copies the per-entry result onto the entry, so the caller's Devices
                    // list shows which names failed.
                    device.ParametrizationFailed = ParametrizationFailed;
                }
            }

            // publish event, so that list will be updated
            eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);

            // The window closes only if the last configurable entry succeeded.
            // ConfigurationFinished is raised after this either way.
            if (proceed)
            {
                OnCloseWindow();
            }

            // configuration is finished
            OnConfigurationFinished();
        }

        private void StartFeedbackTimer()
        {
            // The Enabled check keeps one countdown running, measured from the first write and not
            // restarted by later writes.
            if (!feedbackTimer.Enabled)
            {
                feedbackTimer.Start();
            }
        }

        private void DeviceNameFailedCallback(IScannerDevice device, DcpErrors error)
        {
            // This runs for every write response, not only failures. BeginInvoke queues the work
            // on the UI thread without blocking the caller.
            dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  responseCount++;

                                                  if (error != DcpErrors.Ok)
                                                  {
                                                      string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle03;
                                                      string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg03, device.ChassisId);

                                                      messageBoxService.ShowError(caption, text);
                                                  }
                                                  else
                                                  {
                                                      // A success is matched to its entry by chassis ID.
                                                      // The first entry in the stored list with the same
                                                      // ID is the one recorded.
                                                      DeviceConfiguration devConf = setDeviceNames.FirstOrDefault(p => p.OldConfiguration.ChassisId == device.ChassisId);

                                                      if (devConf != null)
                                                      {
                                                          assignedDeviceNames.Add(devConf);
                                                      }
                                                  }

                                                  // When responses reach the number of writes issued,
                                                  // the summary is shown without waiting for the
                                                  // timer. For example, with two writes, the second
                                                  // callback shows it.
                                                  if (responseCount == setDeviceNamesCount)
                                                  {
                                                      ShowFeedbackMessage();
                                                  }
                                              }));
        }

        private void FeedbackTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the summary is queued to the UI dispatcher
            // before it touches message boxes.
            dispatcher.BeginInvoke(new Action(ShowFeedbackMessage));
        }
        
        private void ShowFeedbackMessage()
        {
            // The timer repeats until stopped, so stopping it first prevents another Elapsed from
            // queuing a second summary.
            feedbackTimer.Stop();

            if (ShowFeedback)
            {
                // Successes are reported first: a counted message for more than one name, a
                // single-name message for exactly one. Errors are reported only when no name
                // succeeded.
                if (assignedDeviceNames.Any())
                {
                    if (assignedDeviceNames.Count > 1)
                    {
                        string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle02;
                        string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg02, assignedDeviceNames.Count);

                        messageBoxService.ShowInformation(caption, text);
                    }
                    else
                    {
                        string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogTitle03;
                        string errorMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_InfoDialogMsg03;

                        messageBoxService.ShowInformation(caption, errorMsg);
                    }
                }
                else
                {
                    // When no write was issued at all, nothing is shown, for example when every
                    // prompt was declined.
                    if (setDeviceNamesCount > 0)
                    {
                        if (setDeviceNamesCount > 1)
                        {
                            string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle04;
                            string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg04, setDeviceNamesCount);

                            messageBoxService.ShowError(caption, text);
                        }
                        else
                        {
                            string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle05;
                            string errorMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg05;

                            messageBoxService.ShowError(caption, errorMsg);
                        }
                    }
                }
            }
        }

        private void ApplyDeviceNameChange(IPnInterfaceBase selectedDevice)
        {
            // The target is tested against the concrete types PnInterface and Domain.Device. Any
            // other implementation only has its own name updated at the end.
            var device = selectedDevice as PnInterface;
            var dev = selectedDevice as Domain.Device;
            
            // The model is changed only when no failure has been recorded for this run.
            if (ParametrizationFailed == false)
            {
                if (Device != null)
                {
                    // If the target is an interface whose name equals the device's name, the
                    // device takes on the new name too.
                    if (device != null && device.DeviceName == Device.DeviceName)
                    {
                        Device.DeviceName = NameOfStation;
                    }

                    if (dev != null)
                    {
                        // For a Domain.Device target, the device's interface with the same station
                        // name is renamed as well.
                        IPnInterface pnInt =
                            Device.Interfaces.FirstOrDefault(p => p.NameOfStation == dev.NameOfStation);

                        if (pnInt != null)
                        {
                            pnInt.NameOfStation = NameOfStation;
                        }
                    }
                }

                if (selectedDevice != null)
                {
                    selectedDevice.DeviceName = NameOfStation;
                }
            }
        }
        #endregion

        #region SetIPSettings
        /// <summary>
        ///   Sets the IP setings.
        /// </summary>
        private void SetIPSettings()
        {
            // proceed starts as true here. ValidateIPParameters only ever clears it, so without
            // this reset an earlier decline would block the IP change.
            proceed = true;

            // With the IP change off, the method leaves proceed true and returns without closing
            // or publishing.
            if (SetIpAddress)
            {
                // validate parameters
                ValidateIPParameters();

                // The interface is chosen when there is no device, or when an interface is
                // selected on a device with more than one interface. Otherwise the whole device is
                // used. For example, a device with one interface is configured as a device even if
                // that interface is selected.
                if (proceed)
                {
                    // get the currently selected device
                    if (Device == null || (SelectedInterface != null && Device.Interfaces.Count > 1))
                    {
                        selectedDevice = SelectedInterface;
                    }
                    else
                    {
                        selectedDevice = Device;
                    }

                    // If the new address is already known to Topology, the user is asked to
                    // confirm. No prompt appears when the address is unchanged, and a No marks the
                    // run as failed.
                    if (selectedDevice != null)
                    {
                        // check if ip-address already exists
                        if (Topology.ContainsIP(IpAddress, selectedDevice))
                        {
                            // check if ip-address is not the same as the current selected device
                            if (selectedDevice.IpAddress != IpAddress)
                            {
                                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle04;
                                string text = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg04;

                                MessageBoxResult result = messageBoxService.ShowQuestion(caption, text);

                                proceed = result == MessageBoxResult.Yes;
                                ParametrizationFailed = !proceed;
                            }
                        }
  
                        // This hands off to the asynchronous path with its own ticket. Approval is
                        // required again, and proceed is cleared so the block below neither
                        // publishes nor closes; SetIp does that later.
                        if (proceed && communicationManager != null)
                        {
                            setApprovel = true;

                            // start communication
                            communicationManager.ParallelCommunicationFinished += IpCommunicationManager_ParallelCommunicationFinished;
                            communicationManager.ParallelCommunicationFailure += IpCommunicationManager_ParallelCommunicationFailure;

                            ipTicket = new CommunicationTicket();
                            communicationManager.GetDeviceArDataRecords(ipTicket, new List<IPnInterfaceBase> {selectedDevice});

                            proceed = false;
                        }
                    }
                }

                // This block runs only when no AR read was started, which happens when there is no
                // target or no communication manager. When validation failed, proceed is false and
                // the window stays open.
                if (proceed)
                {
                    // publish event, so that list will be updated
                    eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);
                    OnCloseWindow();
                }
            }
        }

        /// <summary>
        /// Handles the ParallelCommunicationFailure event of the CommunicationManager control.
        /// </summary>
        private void IpCommunicationManager_ParallelCommunicationFailure(object sender, CommunicationFailureEventArgs e)
        {
            // This works like the name handlers: it runs synchronously on the UI thread and
            // continues to SetIp even after a failed AR read.
            dispatcher.Invoke(new Action(() =>
                                         {
                                             if (e.Ticket.Equals(ipTicket))
                                             {
                                                 // unsubscribe events
                                                 communicationManager.ParallelCommunicationFinished -= IpCommunicationManager_ParallelCommunicationFinished;
                                                 communicationManager.ParallelCommunicationFailure -= IpCommunicationManager_ParallelCommunicationFailure;

                                                 SetIp();
                                             }
                                         }));
        }

        /// <summary>
        /// Handles the ParallelCommunicationFinished event of the CommunicationManager control.
        /// </summary>
        private void IpCommunicationManager_ParallelCommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            dispatcher.Invoke(new Action(() =>
                                         {
                                             // The ticket must match and the operation must be
                                             // ArDataRead before SetIp runs; both handlers are
                                             // removed first so SetIp runs once.
                                             if (e.Ticket.Equals(ipTicket) && e.OperationType == Operation.ArDataRead)
                                             {
                                                 // unsubscribe events
                                                 communicationManager.ParallelCommunicationFinished -= IpCommunicationManager_ParallelCommunicationFinished;
                                                 communicationManager.ParallelCommunicationFailure -= IpCommunicationManager_ParallelCommunicationFailure;

                                                 SetIp();
                                             }
                                         }));
        }

        private void SetIp()
        {
            // This uses the target chosen earlier in SetIPSettings, not a fresh look at Device or
            // SelectedInterface.
            if (selectedDevice != null)
            {
                try
                {
                    // get the dhcp mode
                    DhcpIdentificationType dhcpMode = GetDhcpMode();

                    // reset the gateway if the option 'Router' is deselected
                    if (!UseRouter)
                    {
                        Gateway = "0.0.0.0";
                    }

                    // A device with active AR connections needs approval unless the user
                    // suppressed it. A No marks the run as failed, so ApplyIpChange changes
                    // nothing, but the window still closes below.
                    if (selectedDevice.ArConnections.Any() && setApprovel)
                    {
                        Mouse.OverrideCursor = null;

                        string approvelCaption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle05;
                        string approvelText = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg05, selectedDevice.DeviceName, selectedDevice.ChassisId);

                        DorroroMessageBoxResult result = messageBoxService.ShowWarningQuestion(approvelCaption, approvelText, true);

                        if (result.Result == MessageBoxResult.Yes)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;

                            // A ticked checkbox suppresses further approval prompts until
                            // setApprovel is reset by the next communication start.
                            setApprovel = !result.IsChecked;
                            selectedDevice.ConfigureIPAddress(IpAddress, NetworkMask, Gateway, this.Permanent, UseDhcpSettings, dhcpMode, dhcpClientIdName, IpConfigFailedCallback);
                        }
                        else
                        {
                            ParametrizationFailed = true;
                        }
                    }
                    else
                    {
                        selectedDevice.ConfigureIPAddress(IpAddress, NetworkMask, Gateway, this.Permanent, UseDhcpSettings, dhcpMode, dhcpClientIdName, IpConfigFailedCallback);
                    }

                    // publish event, so that list will be updated
                    deviceIndicationManager.StopIpIndicateDevices();
                    // Device indication is stopped and the list is refreshed even when the user
                    // declined the change.
                    eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);
                }
                catch (DorroroException)
                {
                    // Only DorroroException is caught here; the error names the target's chassis
                    // ID and marks the run as failed.
                    string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle06;
                    string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg06, selectedDevice.ChassisId);
                    messageBoxService.ShowError(caption, text);

                    ParametrizationFailed = true;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                // The write result arrives later through IpConfigFailedCallback. The model is
                // therefore updated here before the device confirms, and a later error only shows
                // a message.
                ApplyIpChange(selectedDevice);

                // publish event, so that list will be updated
                eventAggregator.GetEvent<UpdateConfiguration>().Publish(null);

                // Once a target exists, the window always closes after the IP step, whatever the
                // outcome.
                OnCloseWindow();
            }
        }

        private void IpConfigFailedCallback(IScannerDevice device, DcpErrors error)
        {
            // Only errors are reported; a successful response shows nothing. A null device gives
            // an empty chassis ID in the message.
            dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  if (error != DcpErrors.Ok)
                                                  {
                                                      string chassisId = device != null ? device.ChassisId : string.Empty;

                                                      string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogTitle06;
                                                      string text = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_ErrorDialogMsg06, chassisId);
                                                      messageBoxService.ShowError(caption, text);
                                                  }
                                              }));
        }
        
        private void ApplyIpChange(IPnInterfaceBase selectedDevice)
        {
            // This mirrors ApplyDeviceNameChange, but copies the address, mask and gateway instead
            // of the name.
            var device = selectedDevice as PnInterface;
            var dev = selectedDevice as Domain.Device;

            if (ParametrizationFailed == false)
            {
                if (Device != null)
                {
                    // If the target is an interface whose name equals the device's name, the
                    // device's own IP fields are updated too.
                    if (device != null && device.DeviceName == Device.DeviceName)
                    {
                        Device.IPAddress = IpAddress;
                        Device.NetworkMask = NetworkMask;
                        Device.GatewayIP = Gateway;
                    }

                    if (dev != null)
                    {
                        // For a Domain.Device target, the device's interface with the same station
                        // name receives the new values.
                        IPnInterface pnInt =
                            Device.Interfaces.FirstOrDefault(p => p.NameOfStation == dev.NameOfStation);

                        if (pnInt != null)
                        {
                            pnInt.IpAddress = IpAddress;
                            pnInt.NetworkMask = NetworkMask;
                            pnInt.GatewayIp = Gateway;
                        }
                    }
                }

                if (selectedDevice != null)
                {
                    selectedDevice.IpAddress = IpAddress;
                    selectedDevice.NetworkMask = NetworkMask;
                    selectedDevice.GatewayIp = Gateway;
                }
            }
        }

        /// <summary>
        ///   Gets the DHCP mode based on radio controls state
        /// </summary>
        /// <returns>The DHCP identification type.</returns>
        private DhcpIdentificationType GetDhcpMode()
        {
            // if UseDhcpSettings is false, mode shall be 1 (non-occupied) 
            DhcpIdentificationType ret = DhcpIdentificationType.NonOccupied;

            // The checks run in order with no else, so a later true flag overwrites an earlier
            // one: with both flags set, the result is ClientId.
            if (DhcpDeviceName)
            {
                ret = DhcpIdentificationType.DeviceName;
            }

            if (DhcpClientId)
            {
                ret = DhcpIdentificationType.ClientId;
            }

            return ret;
        }

        #endregion

        #region Validation
        /// <summary>
        ///   Validates the ip parameters.
        /// </summary>
        private void ValidateIPParameters()
        {
            // validate ip-address
            if (ValidateIPAddress(IpAddress) == false)
            {
                // Every check runs, so the user can see several warnings in one pass. Each failure
                // clears proceed, which the caller must have set to true beforehand.
                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle01;
                string warningMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg01;

                messageBoxService.ShowWarning(caption, warningMsg);
                proceed = false;
            }

            // validate subnetmask
            if (ValidateSubnetMask() == false)
            {
                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle02;
                string warningMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg02;

                messageBoxService.ShowWarning(caption, warningMsg);
                proceed = false;
            }

            // check for null values
            if (NetworkMask == "0.0.0.0")
            {
                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogTitle06;
                string warningMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg06;

                var result = messageBoxService.ShowWarningQuestion(caption, warningMsg, false);
                if (result.Result == MessageBoxResult.No)
                {
                    proceed = false;
                }
            }

            // validate gateway
            if (ValidateIPAddress(Gateway) == false)
            {
                string caption = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogTitle03;
                string warningMsg = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningDialogMsg03;

                messageBoxService.ShowWarning(caption, warningMsg);
                proceed = false;
            }
        }

        /// <summary>
        ///   Validates an IP addresses.
        /// </summary>
        private static bool ValidateIPAddress(string ip)
        {
            // Null or empty text fails. Anything else counts as valid exactly when
            // IPAddress.TryParse accepts it, and that includes IPv6 text.
            if (string.IsNullOrEmpty(ip))
            {
                return false;
            }

            IPAddress address;
            return IPAddress.TryParse(ip, out address);
        }

        /// <summary>
        ///   Validates the subnet mask.
        /// </summary>
        private bool ValidateSubnetMask()
        {
            const string mask = "(255|254|252|248|240|224|192|128|0+)";
            const string units = "(255\\.)";
            var pattern = new Regex("^((" + units + "{3}" + mask + ")|(" + units + "{2}" + mask + "\\.0+)|(" + units + mask + "(\\.0+){2})|(" + mask + "(\\.0+){3}))$");
            return pattern.IsMatch(NetworkMask);
        }
        #endregion

        #region CheckSubnetMask
        /// <summary>
        ///   Checks the subnet mask.
        /// </summary>
        private void CheckSubnetMask()
        {
            // check if subnetmask is not set
            if (NetworkMask == "0.0.0.0")
            {
                NetworkMask = "255.255.255.0";
            }
        }
        #endregion

        #region OnCloseWindow
        /// <summary>
        ///   Called when the dialog should be closed.
        /// </summary>
        private void OnCloseWindow()
        {
            // This is raised only when someone subscribes; each call raises the event again.
            if (CloseWindow != null)
            {
                CloseWindow(this, new EventArgs());
            }
        }
        #endregion

        #region FilterConfigurationEntries
        /// <summary>
        ///   Filters the configuration entries.
        /// </summary>
        private void FilterConfigurationEntries()
        {
            IEnumerable<Domain.Device> devices = null;

            // With the filter on, each configured device goes through SearchFilteredDevices. With
            // it off, every entry is shown.
            if (Filter)
            {
                // use filtered results
                devices = configuredDevices.Where(SearchFilteredDevices);
            }
            else
            {
                // use all results
                devices = ConfiguredDevices;
            }

            // A new list is built on every call and announced with one change notification, so
            // bindings pick up the replaced list.
            ConfigurationEntries = new List<DeviceViewModel>();

            foreach (var device in devices)
            {
                ConfigurationEntries.Add(new DeviceViewModel(device));
            }

            OnPropertyChanged("ConfigurationEntries");
        }

        /// <summary>
        ///   Searches filtered devices.
        /// </summary>
        /// <param name="dev">The device to search for.</param>
        /// <returns>True, if the configuration entry matches search criteria.</returns>
        private bool SearchFilteredDevices(Domain.Device dev)
        {
            // This compares against the dialog's Device, so filtering expects Device to be set. In
            // an entry, a zero DeviceID, an empty DeviceType or DeviceRole.Unspecified is a wildcard that
            // matches any device.
            bool matchVendor = dev.DeviceID == device.DeviceID || dev.DeviceID == 0;
            bool matchDevice = dev.DeviceType == device.DeviceType || string.IsNullOrEmpty(dev.DeviceType);
            bool matchRole = dev.Role == device.Role || dev.Role == DeviceRole.Unspecified;
            // An entry whose name Topology already contains is hidden. For example, a device with
            // a matching ID and type is still excluded if its name is taken.
            bool matchTopology = !Topology.ContainsDeviceName(dev.DeviceName);

            // All four checks must hold, so any single mismatch hides the entry.
            bool[] bArray = new bool[] {matchVendor, matchDevice, matchRole, matchTopology};

            return bArray.All(p => p);
        }
        #endregion

        #region OnConfiguationFinished
        /// <summary>
        ///   Occurs when the configuration process is fininshed.
        /// </summary>
        private void OnConfigurationFinished()
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            var configurationFinished = ConfigurationFinished;
            if (configurationFinished != null)
            {
                configurationFinished(this, new EventArgs());
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
