/*
 * Implements a WPF device context menu that binds to itself and turns menu clicks into Prism
 * events, confirmation dialogs, statistics counters and calls into injected managers. The hosting
 * view fills dependency properties such as the selected device, selected interface,
 * multi-selection and mode flags, while services are resolved from the Prism container in the
 * constructor unless running in the designer. Each time the menu opens it rebuilds IoSystems from
 * the selected device's AR connections and interfaces, checking the entry whose name matches the
 * IO system currently highlighted for this MenuType. Most actions check SelectedDevice, may ask
 * for confirmation or increment a counter, then publish an event for other modules to handle.
 * Network parameter reset instead passes callbacks to a manager and marshals them back to the UI
 * thread with the Dispatcher.
 */
namespace Dorroro.Gui.Common.DeviceContextMenu
{
    using Dorroro.Common;
    using Dorroro.Common.Interfaces;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.Events;
    using Dorroro.Gui.Common.Events.DeviceList;
    using Dorroro.Gui.Common.Events.ProfiEnergy;
    using Dorroro.Gui.Common.Events.Topology;
    using Prism.Events;
    using Prism.Ioc;
    using Velteza.Common.Interfaces;
    using Velteza.Scanner.Domain;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Services;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class DeviceContextMenu : ContextMenu
    {
        /// <summary>
        /// Resolved in the constructor only outside design mode, so both stay null in the designer.
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;
        private readonly IStatisticsManager statisticsManager;

        /// <summary>
        /// Bindable inputs and state for the menu's XAML; booleans default to false, references to
        /// null, so an unbound menu starts with no device and every flag off.
        /// </summary>
        public static readonly DependencyProperty IsSubmenuArrowVisibleProperty = DependencyProperty.Register("IsSubmenuArrowVisible", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsStopShowingItemEnabledProperty = DependencyProperty.Register("IsStopShowingItemEnabled", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsDeviceListOnlyProperty = DependencyProperty.Register("IsDeviceListOnly", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty SelectedDeviceProperty = DependencyProperty.Register("SelectedDevice", typeof(IDevice), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SelectedInterfaceProperty = DependencyProperty.Register("SelectedInterface", typeof(IPnInterface), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ComparisonDeviceProperty = DependencyProperty.Register("ComparisonDevice", typeof(IDevice), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SelectedDevicesProperty = DependencyProperty.Register("SelectedDevices", typeof(IEnumerable<IDevice>), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MessageBoxServiceProperty = DependencyProperty.Register("MessageBoxService", typeof(IMessageBoxService), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty EventAggregatorProperty = DependencyProperty.Register("EventAggregator", typeof(IEventAggregator), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty IsConfigurationProperty = DependencyProperty.Register("IsConfiguration", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsConfiguredProperty = DependencyProperty.Register("IsConfigured", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsComparisonProperty = DependencyProperty.Register("IsComparison", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ShowOnlineDiagInfoProperty = DependencyProperty.Register("ShowOnlineDiagInfo", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty DcpResetNetworkParametersManagerProperty = DependencyProperty.Register("DcpResetNetworkParametersManager", typeof(IDcpResetNetworkParametersManager), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Passed to the AR domain manager and to HighlightArDomainEventArgs so a highlight request
        /// is scoped to the view this menu belongs to.
        /// </summary>
        public static readonly DependencyProperty MenuTypeProperty = DependencyProperty.Register("MenuType", typeof(ContextMenuType), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(ContextMenuType.Undefined));

        /// <summary>
        /// Backing fields for commands created lazily in their getters rather than in the
        /// constructor.
        /// </summary>
        private ICommand startIpIndicateDeviceCommand;
        private ICommand stopIpIndicateDeviceCommand;
        private ICommand resetFAddressesCommand;
        private readonly IDeviceIndicationManager deviceIndicationManager;

        /// <summary>
        /// Kept after construction so the AR domain manager can be resolved on the first open; null
        /// in design mode.
        /// </summary>
        private readonly IContainerProvider container;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceContextMenu"/> class. 
        /// </summary>
        public DeviceContextMenu()
        {
            // With the menu as its own DataContext, item bindings resolve directly against the
            // commands and properties declared here instead of an inherited view model.
            DataContext = this;

            // Create Commands
            IndicateDeviceCommand = new RelayCommand(p => IndicateDevice());
            ShowIOCheckCommand = new RelayCommand(p => ShowIOCheck());
            ShowPECommand = new RelayCommand(p => ShowProfiEnergy());
            // OpenInBrowser resumes on the UI thread internally via ConfigureAwait(true); the
            // false here only affects what follows the await in this lambda, which is nothing.
            OpenInBrowserCommand = new RelayCommand(async p => await OpenInBrowser().ConfigureAwait(false));
            ResetSelectedDeviceCommand = new RelayCommand(p => ResetDevice());
            ShowAdvancedResetCommand = new RelayCommand(p => ShowAdvancedReset());
            ShowImRecordCommand = new RelayCommand(p => ShowImRecord());
            WakeUpDeviceCommand = new RelayCommand(p => WakeUpDevice());
            ResetSelectedDevicesCommand = new RelayCommand(p => ResetSelectedDevices());
            ConfigureDeviceCommand = new RelayCommand(p => ConfigureDevice());
            // Single and multiple network reset share one method; the flag picks the source list
            // and the statistics counter.
            ResetNetworkParamsCommand = new RelayCommand(p => ResetNetworkParams(false));
            ResetMultipleNetworkParamsCommand = new RelayCommand(p => ResetNetworkParams(true));
            ReadRecordCommand = new RelayCommand(p => ReadRecord());
            ReadPdRealDataRecordCommand = new RelayCommand(p => ReadPdRealDataRecord());
            SetRootDeviceCommand = new RelayCommand(p => SetRootDevice());
            // The command parameter is forwarded so HighlightArDomain can tell an IO system entry
            // from any other item.
            HighlightArDomainCommand = new RelayCommand(p => HighlightArDomain(p));
            SetDeviceConfigurationCommand = new RelayCommand(p => SetDeviceConfiguration());
            ResetDeviceConfigurationCommand = new RelayCommand(p => ResetDeviceConfiguration());
            // Registered before services are resolved so it is attached even in design mode.
            PreviewMouseRightButtonUp += DeviceContextMenu_PreviewMouseRightButtonUp;

            // Skipped in the designer, where the container is not available; every service field
            // then stays null.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                container = ContainerLocator.Container;
                EventAggregator = container.Resolve<IEventAggregator>();
                MessageBoxService = container.Resolve<IMessageBoxService>();
                optionsManager = container.Resolve<IOptionsManagerV2>();
                deviceIndicationManager = container.Resolve<IDeviceIndicationManager>();
                DcpResetNetworkParametersManager = container.Resolve<IDcpResetNetworkParametersManager>();

                statisticsManager = container.Resolve<IStatisticsManager>();
                // If the option lookup fails, DeveloperOptionsEnabled keeps its default of false.
                var developerOptionsEnabled = optionsManager.GetOptionValue<bool>("DeveloperOptionsEnabled");
                if (developerOptionsEnabled.IsSuccess)
                {
                    DeveloperOptionsEnabled = developerOptionsEnabled.Value;
                }
            }

            // Created here so the Opened handler can always clear it without a null check.
            IoSystems = new System.Collections.ObjectModel.ObservableCollection<IoSystemViewModel>();
            Opened += DeviceContextMenu_Opened;
        }

        /// <summary>
        /// Rebuilds the IO system submenu from the current SelectedDevice each time the menu opens,
        /// so entries never carry over from a previous device.
        /// </summary>
        private void DeviceContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Resolved on first open instead of in the constructor; a value assigned by the host
            // beforehand is kept.
            if (SimpleArDomainManager == null)
            {
                SimpleArDomainManager = container.Resolve<ISimpleArDomainManager>();
            }

            // Cleared before the null check so opening with no device leaves an empty submenu
            // rather than the last device's entries.
            IoSystems.Clear();

            if (SelectedDevice == null)
            {
                return;
            }

            // Name of the IO system currently highlighted for this menu type; empty or whitespace
            // means none is highlighted and no entry gets checked.
            var highlightArDomainDeviceName = SimpleArDomainManager.GetHighlightedIoSystemName(MenuType);
            IsStopShowingItemEnabled = false;

            // One entry per AR, named by its initiator station, skipping supervisor ARs. Example:
            // ARs from "plc-a" and "plc-b" with "PLC-A" highlighted give two entries, the first
            // checked because the match ignores case, and the stop item enabled.
            foreach (var arConnection in SelectedDevice.ArData.ArConnections.Where(a => a.Type != ArTypes.AR_TYPE_SUPERVISOR_AR_IE))
            {
                var isItemChecked = false;
                if (!string.IsNullOrWhiteSpace(highlightArDomainDeviceName) && highlightArDomainDeviceName.Equals(arConnection.InitiatorStationName, StringComparison.OrdinalIgnoreCase))
                {
                    isItemChecked = true;
                    IsStopShowingItemEnabled = true;
                }

                var ioSystem = new IoSystemViewModel(arConnection.InitiatorStationName, isItemChecked, true);
                IoSystems.Add(ioSystem);
            }

            // Devices and controllers also list each of their own interfaces by station name.
            // Nothing is de-duplicated, so a name found both as an initiator and as an interface
            // name yields two entries.
            if (SelectedDevice.Role == DeviceRole.Device || SelectedDevice.Role == DeviceRole.Controller)
            {
                foreach (var pnInterface in SelectedDevice.Interfaces)
                {
                    var isItemChecked = false;
                    if (!string.IsNullOrWhiteSpace(highlightArDomainDeviceName) && highlightArDomainDeviceName.Equals(pnInterface.NameOfStation, StringComparison.OrdinalIgnoreCase))
                    {
                        isItemChecked = true;
                        IsStopShowingItemEnabled = true;
                    }

                    var ioSystem = new IoSystemViewModel(pnInterface.NameOfStation, isItemChecked, true);
                    IoSystems.Add(ioSystem);
                }
            }

            // The arrow shows only when at least one entry was added.
            IsSubmenuArrowVisible = IoSystems.Any();
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ResetFAddressesCommand
        {
            get
            {
                if (resetFAddressesCommand == null)
                {
                    resetFAddressesCommand = new RelayCommand(p => ResetFAddresses());
                }

                return resetFAddressesCommand;
            }
        }

        public ICommand StartIpIndicateDeviceCommand
        {
            get
            {
                if (startIpIndicateDeviceCommand == null)
                {
                    startIpIndicateDeviceCommand = new RelayCommand(p => StartIpIndicateDevice());
                }

                return startIpIndicateDeviceCommand;
            }
        }

        public ICommand StopIpIndicateDeviceCommand
        {
            get
            {
                if (stopIpIndicateDeviceCommand == null)
                {
                    stopIpIndicateDeviceCommand = new RelayCommand(p => StopIpIndicateDevice());
                }

                return stopIpIndicateDeviceCommand;
            }
        }

        /// <summary>
        /// Plain properties without change notification, so replacing a command after bindings have
        /// read it does not update the menu.
        /// </summary>
        public RelayCommand IndicateDeviceCommand { get; set; }

        public RelayCommand ShowIOCheckCommand { get; set; }

        public RelayCommand ShowPECommand { get; set; }

        public RelayCommand OpenInBrowserCommand { get; set; }

        public RelayCommand OpenInBrowserHttpsCommand { get; set; }

        public RelayCommand ConfigureDeviceCommand { get; set; }

        public RelayCommand ResetNetworkParamsCommand { get; set; }

        public RelayCommand ResetMultipleNetworkParamsCommand { get; set; }

        public RelayCommand ResetSelectedDeviceCommand { get; set; }
        public RelayCommand ShowAdvancedResetCommand { get; set; }

        public RelayCommand ShowImRecordCommand { get; set; }

        public RelayCommand ResetSelectedDevicesCommand { get; set; }

        public RelayCommand ResetDeviceConfigurationCommand { get; set; }

        public RelayCommand SetDeviceConfigurationCommand { get; set; }

        public RelayCommand ReadRecordCommand { get; set; }

        public RelayCommand ReadPdRealDataRecordCommand { get; set; }

        public RelayCommand SetRootDeviceCommand { get; set; }

        public RelayCommand HighlightArDomainCommand { get; set; }

        /// <summary>
        /// Set once in the constructor from the options manager; not refreshed later.
        /// </summary>
        public bool DeveloperOptionsEnabled { get; set; }

        public RelayCommand WakeUpDeviceCommand { get; set; }

        /// <summary>
        /// Always Collapsed, regardless of device or mode.
        /// </summary>
        public Visibility ReadRecordVisible
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Filled by the Opened handler; each entry can be passed as the parameter of
        /// HighlightArDomainCommand.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IoSystemViewModel> IoSystems { get; set; }

        /// <summary>
        /// Written by the Opened handler from whether IoSystems has any entries.
        /// </summary>
        public bool IsSubmenuArrowVisible
        {
            get { return (bool)GetValue(IsSubmenuArrowVisibleProperty); }
            set { SetValue(IsSubmenuArrowVisibleProperty, value); }
        }

        /// <summary>
        /// True after opening only when one listed entry matches the highlighted IO system name.
        /// </summary>
        public bool IsStopShowingItemEnabled
        {
            get { return (bool)GetValue(IsStopShowingItemEnabledProperty); }
            set { SetValue(IsStopShowingItemEnabledProperty, value); }
        }

        public bool IsDeviceListOnly
        {
            get { return (bool)GetValue(IsDeviceListOnlyProperty); }
            set { SetValue(IsDeviceListOnlyProperty, value); }
        }

        /// <summary>
        /// Most actions do nothing when this is null; GetDeviceControl then falls back to
        /// SelectedInterface.
        /// </summary>
        public IDevice SelectedDevice
        {
            get { return (IDevice)GetValue(SelectedDeviceProperty); }
            set { SetValue(SelectedDeviceProperty, value); }
        }

        /// <summary>
        /// Used only by GetDeviceControl, and only when it belongs to SelectedDevice or no device
        /// is selected.
        /// </summary>
        public IPnInterface SelectedInterface
        {
            get { return (IPnInterface)GetValue(SelectedInterfaceProperty); }
            set { SetValue(SelectedInterfaceProperty, value); }
        }

        public IDevice ComparisonDevice
        {
            get { return (IDevice)GetValue(ComparisonDeviceProperty); }
            set { SetValue(ComparisonDeviceProperty, value); }
        }

        /// <summary>
        /// Multi-selection read by the reset-selected-devices and multiple network reset commands.
        /// </summary>
        public IEnumerable<IDevice> SelectedDevices
        {
            get { return (IEnumerable<IDevice>)GetValue(SelectedDevicesProperty); }
            set { SetValue(SelectedDevicesProperty, value); }
        }

        /// <summary>
        /// Filled from the container in the constructor, but as a dependency property a host
        /// binding can replace it.
        /// </summary>
        public IMessageBoxService MessageBoxService
        {
            get { return (IMessageBoxService)GetValue(MessageBoxServiceProperty); }
            set { SetValue(MessageBoxServiceProperty, value); }
        }

        public IEventAggregator EventAggregator
        {
            get { return (IEventAggregator)GetValue(EventAggregatorProperty); }
            set { SetValue(EventAggregatorProperty, value); }
        }

        public bool IsConfiguration
        {
            get { return (bool)GetValue(IsConfigurationProperty); }
            set { SetValue(IsConfigurationProperty, value); }
        }

        public bool IsConfigured
        {
            get { return (bool)GetValue(IsConfiguredProperty); }
            set { SetValue(IsConfiguredProperty, value); }
        }

        public bool IsComparison
        {
            get { return (bool)GetValue(IsComparisonProperty); }
            set { SetValue(IsComparisonProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool ShowOnlineDiagInfo
        {
            get { return (bool)GetValue(ShowOnlineDiagInfoProperty); }
            set { SetValue(ShowOnlineDiagInfoProperty, value); }
        }

        /// <summary>
        /// Also resolved in the constructor; performs the actual network parameter reset and
        /// reports back through callbacks.
        /// </summary>
        public IDcpResetNetworkParametersManager DcpResetNetworkParametersManager
        {
            get { return (IDcpResetNetworkParametersManager)GetValue(DcpResetNetworkParametersManagerProperty); }
            set { SetValue(DcpResetNetworkParametersManagerProperty, value); }
        }

        public ContextMenuType MenuType
        {
            get { return (ContextMenuType)GetValue(MenuTypeProperty); }
            set { SetValue(MenuTypeProperty, value); }
        }

        /// <summary>
        /// Plain property; if still null when the menu opens it is resolved from the container.
        /// </summary>
        public ISimpleArDomainManager SimpleArDomainManager { get; set; }

        /// <summary>
        /// Marking the preview event handled stops the remaining tunneling handlers and the
        /// bubbling MouseRightButtonUp, so a right-button release over the open menu is not passed
        /// on to its items.
        /// </summary>
        private void DeviceContextMenu_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// No null check or counter; SelectedDevice is passed on as is.
        /// </summary>
        private void IndicateDevice()
        {
            deviceIndicationManager.StartIndicateDevice(SelectedDevice);
        }

        /// <summary>
        /// The counter is incremented before the manager call, so it counts attempts rather than
        /// successes.
        /// </summary>
        private void StartIpIndicateDevice()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_IndicateDevice");
            deviceIndicationManager.StartIpIndicateDevices(SelectedDevice);
        }

        private void StopIpIndicateDevice()
        {
            deviceIndicationManager.StopIpIndicateDevices(SelectedDevice);
        }

        /// <summary>
        /// Only publishes the device; the dialog itself is shown by whatever subscribes to the
        /// event.
        /// </summary>
        private void ResetFAddresses()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_ResetFAddress");
            EventAggregator.GetEvent<ShowResetFAddressDialogEvent>().Publish(SelectedDevice);
        }

        /// <summary>
        /// Probes HTTPS first and falls back to HTTP. Example: HTTPS probe fails, HTTP succeeds, so
        /// the http URL opens; if both fail, an error box is shown instead. The second probe
        /// argument is passed as given.
        /// </summary>
        private async Task OpenInBrowser()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_OpenWebServer");
            // Uses the selected interface when it belongs to the device, so the address comes from
            // the element actually chosen.
            var device = GetDeviceControl();
            if (device == null)
            {
                return;
            }

            try
            {
                var httpsUrl = $"https://{device.IPAddress}";
                var httpUrl = $"http://{device.IPAddress}";
                var mainUrl = httpsUrl;
                // ConfigureAwait(true) resumes on the UI thread, which Process.Start and the
                // message boxes below rely on.
                var isWebServerExists = await WebServerChecker.WebServerExistsAsync(httpsUrl, 1).ConfigureAwait(true);
                if (!isWebServerExists)
                {
                    isWebServerExists = await WebServerChecker.WebServerExistsAsync(httpUrl, 1).ConfigureAwait(true);
                    // mainUrl switches to HTTP as soon as HTTPS fails, whether or not the HTTP
                    // probe succeeds; it is used only when that probe succeeds.
                    mainUrl = httpUrl;
                }

                if (isWebServerExists)
                {
                    Process.Start(mainUrl);
                }
                else
                {
                    var message = Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserNotAvailableMessage;
                    MessageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserNotAvailableTitle, message);
                }
            }
            catch (InvalidOperationException)
            {
                // Only InvalidOperationException and Win32Exception are turned into error boxes;
                // any other exception leaves this method.
                var message = Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ErrorMessage01;
                MessageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserFailed, message);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                var message = Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ErrorMessage02;
                MessageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserFailed, message);
            }
        }

        /// <summary>
        /// Asks for confirmation before a factory reset; the counter is incremented even if the
        /// user answers No.
        /// </summary>
        private void ResetDevice()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_ResetToFactory");
            var control = GetDeviceControl();
            if (control != null &&
                MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDeviceTitle, Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDeviceMsg) == MessageBoxResult.Yes)
            {
                // Wrapped in a list because OrderedResetAllEvent carries a list of interfaces, the
                // same payload as the multi-device reset.
                var controls = new List<IPnInterfaceBase>() { control };
                EventAggregator.GetEvent<OrderedResetAllEvent>().Publish(controls);
            }
        }

        private void ShowAdvancedReset()
        {
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<ShowAdvancedResetDialogEvent>().Publish(control);
            }
        }

        private void ShowImRecord()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_EditImRecord");
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<ShowImRecordDialogEvent>().Publish(control);
            }
        }

        /// <summary>
        /// Resets all selected devices after one confirmation; unlike the single reset, no counter
        /// is incremented.
        /// </summary>
        private void ResetSelectedDevices()
        {
            if (SelectedDevices != null &&
                MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDevicesTitle, Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDevicesMsg) == MessageBoxResult.Yes)
            {
                // The payload is built only after the user confirms, in the order of
                // SelectedDevices.
                var devices = SelectedDevices.Select(selectedDevice => selectedDevice as IPnInterfaceBase).ToList();
                EventAggregator.GetEvent<OrderedResetAllEvent>().Publish(devices);
            }
        }

        private void ConfigureDevice()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_SetNetworkParams");
            var control = GetDeviceControl();
            if (control != null)
            {
                EventAggregator.GetEvent<ConfigureDeviceEvent>().Publish(control);
            }
        }

        /// <summary>
        /// Confirms, shows the topology wait layer and hands the devices to the reset manager with
        /// three callbacks, which may run after this method has returned.
        /// </summary>
        private void ResetNetworkParams(bool isMultipleSelection)
        {
            var counter = "NetworkAnalysis_Online_ContextMenu_ResetNetworkParamsSingle";
            if (isMultipleSelection)
            {
                counter = "NetworkAnalysis_Online_ContextMenu_ResetNetworkParamsMultiple";
            }

            statisticsManager.IncrementStatisticsRecord(counter);

            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until the
            // user answers, so isResetOk is set before it is returned.
            Func<string, string, bool> showWarningCallback = (string title, string message) =>
            {
                var isResetOk = false;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    var confirm = MessageBoxService.ShowWarningQuestion(title, message, true);
                    if (confirm.Result == MessageBoxResult.Yes)
                    {
                        isResetOk = true;
                    }
                }));

                return isResetOk;
            };

            // Single selection uses SelectedDevice; multiple selection casts every selected item
            // to the scanner device type.
            var devices = new List<Velteza.Scanner.Domain.Interfaces.IScannerDevice>();
            if (isMultipleSelection)
            {
                devices = SelectedDevices.Cast<Velteza.Scanner.Domain.Interfaces.IScannerDevice>().ToList();
            }
            else
            {
                devices.Add(SelectedDevice);
            }

            if (devices != null)
            {
                MessageBoxResult result = MessageBoxResult.None;
                // The question depends only on the list size. Example: a multiple selection
                // holding one device gets the single-device text, while two or more devices get
                // the multiple-device text.
                if (devices.Count == 1)
                {
                    result = MessageBoxService.ShowQuestion(
                        Properties.Resources.Menu_DorroroGuiCommon_ResetNetworkParameters_ConfirmReset_Title,
                        Properties.Resources.Menu_DorroroGuiCommon_ResetNetworkParameters_ConfirmReset_Message
                        );
                }
                else
                {
                    result = MessageBoxService.ShowQuestion(
                        Properties.Resources.Menu_DorroroGuiCommon_ResetNetworkParameters_ConfirmReset_Title,
                        Properties.Resources.Menu_DorroroGuiCommon_ResetNetworkParameters_ConfirmMultipleReset_Message
                        );
                }

                if (result == MessageBoxResult.Yes)
                {
                    // Shown before the reset starts; ResetNetworkParametersFinished hides it
                    // again.
                    EventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(true);

                    // The manager calls back for extra warnings, for devices it could not reach,
                    // and when it is done.
                    DcpResetNetworkParametersManager.ResetDevicesNetworkParameters(
                        devices,
                        showWarningCallback,
                        ShowCommunicationErrorInfo,
                        ResetNetworkParametersFinished);
                }
            }
        }

        /// <summary>
        /// Lists each device that was not reset by its readable station name, one per line, below
        /// the message, on the UI thread.
        /// </summary>
        private void ShowCommunicationErrorInfo(string title, string message, IList<IPnInterfaceBase> notTreatedDevices)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                MessageBoxService.ShowInformation(title, message + Environment.NewLine + string.Join(Environment.NewLine, notTreatedDevices.Select(d => d.ReadableNameOfStation)));
            }));
        }

        /// <summary>
        /// Both steps are marshalled to the UI thread as separate Invoke calls, so the wait layer
        /// is hidden before the configuration update is published.
        /// </summary>
        private void ResetNetworkParametersFinished()
        {
            // Hide Wait-Layer
            this.Dispatcher.Invoke(new Action(() =>
            {
                EventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Publish(false);
            }));

            // Update device configuration information
            this.Dispatcher.Invoke(new Action(() =>
            {
                EventAggregator.GetEvent<UpdateDeviceConfigurationEvent>().Publish();
            }));
        }

        /// <summary>
        /// Publishes the device to be used as the topology root; no confirmation is asked.
        /// </summary>
        private void SetRootDevice()
        {
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<SetRootDeviceEvent>().Publish(control);
            }
        }

        private void ShowIOCheck()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_StartIoCheck");
            if (SelectedDevice != null)
            {
                EventAggregator.GetEvent<ShowIoCheckEvent>().Publish(SelectedDevice);
            }
        }

        /// <summary>
        /// SelectedDevice only gates the call; the event itself is published without a payload.
        /// </summary>
        private void ShowProfiEnergy()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_StartProfiEnergy");
            if (SelectedDevice != null)
            {
                EventAggregator.GetEvent<ShowProfiEnergyEvent>().Publish();
            }
        }

        /// <summary>
        /// Publishes only after the user confirms the name assignment question.
        /// </summary>
        private void SetDeviceConfiguration()
        {
            var control = SelectedDevice;
            if (control != null &&
                MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_AssignDeviceNameTitle, Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_AssignDeviceNameMsg) == MessageBoxResult.Yes)
            {
                EventAggregator.GetEvent<SetDeviceConfigurationEvent>().Publish(control);
            }
        }

        /// <summary>
        /// Chooses the element a device action targets. With SelectedDevice D having interfaces I1
        /// and I2 and SelectedInterface I2, the result is I2; with an interface of another device
        /// it is D; with no device it is SelectedInterface, which may be null.
        /// </summary>
        private IPnInterfaceBase GetDeviceControl()
        {
            IPnInterfaceBase control = SelectedDevice;
            // Since && binds tighter than ||, the interface is used when no device is selected, or
            // when an interface is set and belongs to the selected device.
            if (SelectedDevice == null || SelectedInterface != null && SelectedDevice.Interfaces.Contains(SelectedInterface))
            {
                control = SelectedInterface;
            }

            return control;
        }

        /// <summary>
        /// Publishes the device for the record read; no counter or confirmation.
        /// </summary>
        private void ReadRecord()
        {
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<ReadRecordEvent>().Publish(control);
            }
        }

        private void ReadPdRealDataRecord()
        {
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Publish(control);
            }
        }

        /// <summary>
        /// The counter is always incremented. With a device selected and an IoSystemViewModel
        /// parameter, that system's name is highlighted for this MenuType; with any other
        /// parameter, including null, or with no device, HideArDomainEvent is published instead.
        /// </summary>
        private void HighlightArDomain(object obj)
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ContextMenu_HighlightArDomain");
            if (SelectedDevice != null)
            {
                if (obj is IoSystemViewModel ioSystem)
                {
                    EventAggregator.GetEvent<HighlightArDomainEvent>().Publish(new HighlightArDomainEventArgs(ioSystem.DeviceName, MenuType));
                    return;
                }
            }

            EventAggregator.GetEvent<HideArDomainEvent>().Publish();
        }

        /// <summary>
        /// Removes the device's configuration only after the user confirms.
        /// </summary>
        private void ResetDeviceConfiguration()
        {
            var control = SelectedDevice;
            if (control != null &&
                MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_RemoveConfigurationTitle, Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_RemoveConfigurationMsg) == MessageBoxResult.Yes)
            {
                EventAggregator.GetEvent<ResetDeviceConfigurationEvent>().Publish(control);
            }
        }

        /// <summary>
        /// Publishes the selected device for the wake-up request; nothing happens when no device is
        /// selected.
        /// </summary>
        private void WakeUpDevice()
        {
            var control = SelectedDevice;
            if (control != null)
            {
                EventAggregator.GetEvent<WakeUpDeviceEvent>().Publish(control);
            }
        }
    }
}
