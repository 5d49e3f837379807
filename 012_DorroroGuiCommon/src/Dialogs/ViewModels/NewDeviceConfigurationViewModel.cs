/*
 * Edits the name of station, IP address, subnet mask, gateway, permanence flag and DHCP
 * identification of a device or interface, then sends them to IDcpSetNetworkParametersManager as a
 * DcpSetRequestParameters request. Initialize must run first, because it loads the fields and
 * creates the DeviceConfiguration that PassNewValuesToConfig writes into. On Set, the values are
 * copied into that configuration, the window closes, ToggleOnlineTopologyWaitingEvent(true) is
 * published and the request goes out with callbacks for questions, errors and completion. Those
 * callbacks do their UI work through the Dispatcher captured at construction. Validation checks
 * the IP address and subnet mask against each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Events;
using Dorroro.Common.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using System.Windows;
using System.Windows.Input;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.DesignPatterns.Validation.GenericRules;
using Velteza.Common.Interfaces;
using Velteza.Network.Communication.PacketCommunication.Builders;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.ViewModels;
using Velteza.UI.Common.Localization;
using System.Windows.Threading;
using Dorroro.Gui.Common.ValidationRules;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    public class NewDeviceConfigurationViewModel : ViewModelWithValidation
    {
        private ICommand setCommand;
        private ICommand cancelCommand;

        private bool ipStaticConfig;
        private bool ipDhcpConfig;
        private string deviceName;
        private string deviceIpAddress;
        private string subnetMask;
        private bool useRouter;
        private string gatewayIpAddress;
        /// <summary>
        /// Set to true by Initialize and copied into DeviceConfiguration.IsChangePermanent when the
        /// request is built.
        /// </summary>
        private bool isChangePermanent;
        private bool dhcpDeviceName;
        private bool dhcpMacAddress;
        private bool dhcpClientId;
        private string dhcpIdentifier;
        private string warningMessage;
        /// <summary>
        /// Null when Initialize received an interface rather than an IDevice.
        /// </summary>
        private IDevice device;
        private DeviceConfiguration deviceConfiguration;
        /// <summary>
        /// Interface whose values are shown. For a device, Initialize leaves it on the first online
        /// interface; for a bare interface, it stays on that interface.
        /// </summary>
        private IPnInterfaceBase selectedInterface;
        private readonly IDcpSetNetworkParametersManager dcpSetManager;
        private readonly IMessageBoxService messageBoxService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Replaced with a new collection each time the fields are loaded from an IDevice, not
        /// cleared in place.
        /// </summary>
        private ObservableCollection<IPnInterface> interfaces;
        /// <summary>
        /// Dispatcher of the thread that constructed the view model; each callback below marshals
        /// its UI work onto it with a blocking Invoke.
        /// </summary>
        private readonly Dispatcher dispatcher;

        public NewDeviceConfigurationViewModel(IDcpSetNetworkParametersManager dcpSetManager, IMessageBoxService messageBoxService, IEventAggregator eventAggregator, Velteza.Common.Interfaces.ILanguageManager languageManager) : base(languageManager)
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            this.dcpSetManager = dcpSetManager;
            this.messageBoxService = messageBoxService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Raised both on cancel and right after Set has copied the values into the configuration.
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;

        /// <summary>
        /// Gets the set command.
        /// </summary>
        /// <value>
        /// The set command.
        /// </value>
        public ICommand SetCommand
        {
            get
            {
                return setCommand ?? (setCommand = new RelayCommand(p => SetNetworkParameters()));
            }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(p => OnCancel()));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ip static configuration].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ip static configuration]; otherwise, <c>false</c>.
        /// </value>
        public bool IpStaticConfig
        {
            get { return ipStaticConfig; }
            set
            {
                ipStaticConfig = value;
                OnPropertyChanged("IpStaticConfig");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ip dhcp configuration].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ip dhcp configuration]; otherwise, <c>false</c>.
        /// </value>
        public bool IpDhcpConfig
        {
            get { return ipDhcpConfig; }
            set
            {
                ipDhcpConfig = value;
                OnPropertyChanged("IpDhcpConfig");
            }
        }

        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        /// <value>
        /// The device name.
        /// </value>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets the device ip address.
        /// </summary>
        /// <value>
        /// The device ip address.
        /// </value>
        public string DeviceIpAddress
        {
            get { return deviceIpAddress; }
            set
            {
                deviceIpAddress = value;
                OnPropertyChanged("DeviceIpAddress");
                // Both error sets are refreshed because each value is validated against the other,
                // so changing the address can make the mask's error appear or disappear.
                OnErrorsChanged(nameof(SubnetMask));
                OnErrorsChanged(nameof(DeviceIpAddress));
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        /// <value>
        /// The subnet mask.
        /// </value>
        public string SubnetMask
        {
            get { return subnetMask; }
            set
            {
                subnetMask = value;
                OnPropertyChanged("SubnetMask");
                // Same pairing as DeviceIpAddress: the mask rule depends on the address, so both
                // are re-evaluated.
                OnErrorsChanged(nameof(SubnetMask));
                OnErrorsChanged(nameof(DeviceIpAddress));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use router].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use router]; otherwise, <c>false</c>.
        /// </value>
        public bool UseRouter
        {
            get { return useRouter; }
            set
            {
                useRouter = value;
                OnPropertyChanged("UseRouter");
            }
        }

        /// <summary>
        /// Gets or sets the gateway ip address.
        /// </summary>
        /// <value>
        /// The gateway ip address.
        /// </value>
        public string GatewayIpAddress
        {
            get { return gatewayIpAddress; }
            set
            {
                gatewayIpAddress = value;
                OnPropertyChanged("GatewayIpAddress");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is changed permanent.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is changed permanent; otherwise, <c>false</c>.
        /// </value>
        public bool IsChangePermanent
        {
            get { return isChangePermanent; }
            set
            {
                isChangePermanent = value;
                OnPropertyChanged("IsChangePermanent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [DHCP mac address].
        /// </summary>
        /// <value>
        /// <c>true</c> if [DHCP mac address]; otherwise, <c>false</c>.
        /// </value>
        public bool DhcpMacAddress
        {
            get
            {
                return dhcpMacAddress;
            }

            set
            {
                dhcpMacAddress = value;
                OnPropertyChanged("DhcpMacAddress");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [DHCP device name].
        /// </summary>
        /// <value>
        /// <c>true</c> if [DHCP device name]; otherwise, <c>false</c>.
        /// </value>
        public bool DhcpDeviceName
        {
            get
            {
                return dhcpDeviceName;
            }

            set
            {
                dhcpDeviceName = value;
                OnPropertyChanged("DhcpDeviceName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [DHCP client id].
        /// </summary>
        /// <value>
        /// <c>true</c> if [DHCP client id]; otherwise, <c>false</c>.
        /// </value>
        public bool DhcpClientId
        {
            get
            {
                return dhcpClientId;
            }

            set
            {
                dhcpClientId = value;
                OnPropertyChanged("DhcpClientId");
            }
        }

        /// <summary>
        /// Gets or sets the DHCP identifier.
        /// </summary>
        /// <value>
        /// The DHCP identifier.
        /// </value>
        public string DhcpIdentifier
        {
            get { return dhcpIdentifier; }
            // Plain field write with no PropertyChanged; the value is read only when the client-ID
            // DHCP option is applied.
            set { dhcpIdentifier = value; }
        }

        public IDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
                OnPropertyChanged("Device");
                // Loading runs on every assignment and may also replace Interfaces and
                // SelectedInterface.
                GetParametersFromDevice(device);
            }
        }

        public IPnInterfaceBase SelectedInterface
        {
            get
            {
                return selectedInterface;
            }
            set
            {
                selectedInterface = value;
                OnPropertyChanged("SelectedInterface");
                // Reloads the editable fields from the chosen interface and points
                // DeviceConfiguration at it once that configuration exists.
                GetParametersFromDevice(selectedInterface);
            }
        }

        public DeviceConfiguration DeviceConfiguration
        {
            get
            {
                return deviceConfiguration;
            }
            set
            {
                deviceConfiguration = value;
                OnPropertyChanged("DeviceConfiguration");
            }
        }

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
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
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
        /// Must run before SetCommand, since PassNewValuesToConfig dereferences the
        /// DeviceConfiguration created here.
        /// </summary>
        public void Initialize(IPnInterfaceBase device, ITopologyManager topologyManager)
        {
            // For a device, these two setters end with SelectedInterface on its first online
            // interface and the fields loaded from that interface, unless that interface is itself
            // an IDevice. With no online interface, SelectedInterface is null and the fields keep
            // the device's values. For a bare interface, Device is null and the fields come from
            // the interface.
            Device = device as IDevice;
            SelectedInterface = device;

            // Created after the setters, so their DeviceConfiguration.SelectedInterface update is
            // skipped during this first load. The configuration starts from the passed object,
            // with an empty identifier and NameOfStation as the identification type.
            DeviceConfiguration = new DeviceConfiguration(device, new PnInterface(), String.Empty, BuilderDhcpIdentType.NameOfStation);
            DeviceConfiguration.CurrentTopology = topologyManager.OnlineTopology;
            IsChangePermanent = true;
            // Assigned to the field directly, so no PropertyChanged is raised for DhcpMacAddress.
            dhcpMacAddress = true;
            WarningMessage = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_WarningMessage;
        }

        private void GetParametersFromDevice(IPnInterfaceBase device)
        {
            // Null, for example when a device has no online interface, leaves the current field
            // values untouched.
            if (device == null)
            {
                return;
            }

            DeviceName = device.NameOfStation;
            DeviceIpAddress = device.IpAddress;
            SubnetMask = device.NetworkMask;
            // The gateway is loaded as well, but UseRouter is not changed by the load.
            GatewayIpAddress = device.GatewayIp;

            if (DeviceConfiguration != null)
            {
                // Keeps the configuration's target in step with the interface being shown.
                DeviceConfiguration.SelectedInterface = device;
            }

            // Only an IDevice has an interface list; a plain interface stops here.
            IDevice dev = device as IDevice;
            if (dev == null)
            {
                return;
            }

            // SelectedInterface is assigned before the list is filled, so its nested reload runs
            // while Interfaces is still empty.
            Interfaces = new ObservableCollection<IPnInterface>();
            SelectedInterface = dev.Interfaces.FirstOrDefault(p => p.IsOnline);
            foreach (IPnInterface @interface in dev.Interfaces)
            {
                Interfaces.Add(@interface);
            }
        }

        private void SetNetworkParameters()
        {
            // Values go into the configuration before the window closes, and the close comes
            // before the waiting event and the request.
            PassNewValuesToConfig();
            OnCancel();

            // Display a (topology matching) spinner dialog during the next steps
            dispatcher.Invoke(new Action(() => eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(true)));

            // Each callback is a method of this view model, so questions and errors raised during
            // the request appear through its message box service.
            DcpSetRequestParameters dcpSetRequestParameters = new DcpSetRequestParameters(DeviceConfiguration)
            {
                ConfirmActiveArSet = ConfirmActiveArSet,
                ShowCommunicationErrorInfo = ShowCommunicationErrorInfo,
                ConfirmClones = ConfirmClones,
                SetNetworkParametersFinished = SetNetworkParametersFinished,
                ShowFaultyParameterInfo = ShowFaultyParameterInfo,
                ReopenNetworkParametersDialog = ReopenConfigDialog
            };

            // The manager drives the remaining steps and reports back only through the callbacks
            // set above.
            dcpSetManager.SetNetworkParameters(dcpSetRequestParameters);
        }

        private void PassNewValuesToConfig()
        {
            // The three identification checks run in order and the last true one wins, so client
            // ID overrides name, which overrides MAC. Without DHCP, the identifier and type set in
            // Initialize are left as they are.
            if (ipDhcpConfig && dhcpMacAddress)
            {
                // Without a device, the dialog was opened for an interface, whose MAC is taken.
                deviceConfiguration.DhcpIdentifier = (device ?? selectedInterface)?.MAC;
                deviceConfiguration.DhcpIdentType = BuilderDhcpIdentType.MacAddress;
            }

            if (ipDhcpConfig && dhcpDeviceName)
            {
                // Uses the name as currently edited, the same value later written to
                // NewConfiguration.NameOfStation.
                deviceConfiguration.DhcpIdentifier = deviceName;
                deviceConfiguration.DhcpIdentType = BuilderDhcpIdentType.NameOfStation;
            }

            if (ipDhcpConfig && dhcpClientId)
            {
                deviceConfiguration.DhcpIdentifier = DhcpIdentifier;
                deviceConfiguration.DhcpIdentType = BuilderDhcpIdentType.ClientIdentifier;
            }

            // The static values are copied in every case, DHCP mode included.
            deviceConfiguration.NewConfiguration.NameOfStation = DeviceName;
            deviceConfiguration.NewConfiguration.IPAddress = DeviceIpAddress;
            deviceConfiguration.NewConfiguration.NetworkMask = SubnetMask;
            deviceConfiguration.NewConfiguration.GatewayIP = GatewayIpAddress;
            deviceConfiguration.IsChangePermanent = IsChangePermanent;
        }

        private void OnCancel()
        {
            CloseWindow?.Invoke(this, new EventArgs());
        }

        private bool ConfirmClones(string devicename)
        {
            bool result = false;
            string title = Properties.Resources.Msg_DorroroGuiCommon_Dialogs_SetNetworkParametersError_Title;
            string message = Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg04;
            // An empty name gets the generic question; any other value, null included, is
            // formatted into the name-specific question.
            if (devicename != String.Empty)
            {
                message = string.Format(Properties.Resources.Msg_DorroroGuiCommon_DeviceConfigurationViewModel_QuestionDialogMsg01, devicename);
            }

            // Invoke blocks until the question is answered, so result is final when the method
            // returns; only Yes confirms.
            dispatcher.Invoke(new Action(() =>
            {
                MessageBoxResult clonesDialogResult = messageBoxService.ShowQuestion(title, message, DorroroMessageButton.YesNo);
                result = clonesDialogResult == MessageBoxResult.Yes;
            }));

            return result;
        }

        /// <summary>
        /// Resolves the localized message for the faulty parameter.
        /// </summary>
        /// <param name="faultyParameter">The faulty parameter.</param>
        /// <returns></returns>
        private string ResolveParameterName(string faultyParameter)
        {
            string message = string.Empty;
            // Matches the exact English parameter labels. Any other label leaves the message
            // empty, so an unknown label such as "Gateway" produces an empty error box.
            switch (faultyParameter)
            {
                case "IP Address":
                    message = new TranslationData("Msg_DorroroGuiCommon_Dialogs_SetNetworkParameters_FaultyParameterIP_Message").ToString();
                    break;
                case "Subnet Mask":
                    message = new TranslationData("Msg_DorroroGuiCommon_Dialogs_SetNetworkParameters_FaultyParameterSM_Message").ToString();
                    break;
                case "Router IP Address":
                    message = new TranslationData("Msg_DorroroGuiCommon_Dialogs_SetNetworkParameters_FaultyParameterGW_Message").ToString();
                    break;
                case "Device Name":
                    message = new TranslationData("Msg_DorroroGuiCommon_Dialogs_SetNetworkParameters_FaultyParameterDN_Message").ToString();
                    break;
            }

            return message;
        }

        private bool ConfirmActiveArSet(string title, string message)
        {
            bool result = false;
            dispatcher.Invoke(new Action(() =>
            {
                // Waits on the returned task inside the dispatcher call; both OK and Yes count as
                // confirmation.
                MessageBoxResult res = messageBoxService.ShowWarningQuestion(title, message, true).Result;
                result = res == MessageBoxResult.OK || res == MessageBoxResult.Yes;
            }));

            return result;
        }

        private void ShowCommunicationErrorInfo(string title, string message, IScannerDevice device)
        {
            // The device's NameOfStation is appended on a new line after the message.
            dispatcher.Invoke(new Action(() => messageBoxService.ShowInformation(title, message + Environment.NewLine + string.Join(Environment.NewLine, device.NameOfStation))));
        }

        private void ShowFaultyParameterInfo(string faultyParameter)
        {
            // Same title that ConfirmClones uses.
            string title = Properties.Resources.Msg_DorroroGuiCommon_Dialogs_SetNetworkParametersError_Title;
            string message = ResolveParameterName(faultyParameter);
            dispatcher.Invoke(new Action(() => messageBoxService.ShowError(title, message)));
            // After the error box, the waiting event is published as false through
            // ReopenConfigDialog.
            ReopenConfigDialog();
        }

        private void ReopenConfigDialog()
        {
            // Same publish as the first step of SetNetworkParametersFinished, without the
            // configuration update.
            dispatcher.Invoke(new Action(() => eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(false)));
        }

        private void SetNetworkParametersFinished()
        {
            // The waiting event is switched off first, then UpdateDeviceConfigurationEvent is
            // published; the blocking Invoke calls keep that order.
            dispatcher.Invoke(new Action(() => eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(false)));

            dispatcher.Invoke(new Action(() => eventAggregator.GetEvent<UpdateDeviceConfigurationEvent>().Publish()));
        }

        public override IValidationRule CreateValidationRules()
        {
            string ipCrossError = Properties.Resources.RollOut_SetNetworkParameters_ZeroIpError;
            string smCrossError = Properties.Resources.RollOut_SetNetworkParameters_ZeroSmError;

            // Each rule names the property it reports on, then the property it is checked against,
            // plus a resource message. RegisterNext links them into a chain that ends with
            // EndValidationRule.
            IPCrossValidation rule = new IPCrossValidation(nameof(DeviceIpAddress), nameof(SubnetMask), ipCrossError);
            rule.RegisterNext(new SubnetMaskCrossValidation(nameof(SubnetMask), nameof(DeviceIpAddress), smCrossError)).RegisterNext(new EndValidationRule());
            return rule;
        }

        /// <summary>
        /// Holds exactly the two properties the cross rules name, keyed by property name.
        /// </summary>
        public override IDictionary<string, object> GetPropertySnapshot()
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add(nameof(DeviceIpAddress), DeviceIpAddress);
            props.Add(nameof(SubnetMask), SubnetMask);
            return props;
        }
    }
}
