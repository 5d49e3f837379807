/*
 * Implements a WPF context menu that turns device actions into calls and messages, with the menu
 * as its own DataContext so its items bind directly to its commands and flags. The host supplies
 * the target through the selection dependency properties. Most commands read SelectedDevice, or an
 * interface chosen by GetDeviceControl, and publish a Prism event carrying it through
 * EventAggregator, so the real work happens in whichever subscribers listen for those events.
 * Reset and configuration commands first ask a yes/no question through MessageBoxService and
 * publish only on Yes. Indication commands call the device indication manager directly, and
 * OpenInBrowser starts a process. Services are resolved from the ServiceLocator in the
 * constructor, except in design mode.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.ProfiEnergy;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Services;
using Dorroro.Gui.Common.Properties;
using Velteza.Services.Interfaces;
using Velteza.UI.Common.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace Dorroro.Gui.Common.DeviceContextMenu
{
    public class DeviceContextMenu : ContextMenu
    {
        /// <summary>
        /// Read only in the constructor, to fetch the developer option flag.
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;
        /// <summary>
        /// Backing field for StartIpIndicateDeviceCommand, created on first read of that property.
        /// </summary>
        private ICommand startIpIndicateDeviceCommand;
        private ICommand stopIpIndicateDeviceCommand;

        /// <summary>
        /// Stays null in design mode, because the constructor skips the service lookup there.
        /// </summary>
        private readonly IDeviceIndicationManager deviceIndicationManager;

        public static readonly DependencyProperty IsDeviceListOnlyProperty =
        DependencyProperty.Register("IsDeviceListOnly", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Null by default, so every device action that reads it either checks for null or passes
        /// the value on unchecked.
        /// </summary>
        public static readonly DependencyProperty SelectedDeviceProperty =
        DependencyProperty.Register("SelectedDevice", typeof(IDevice), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Used only by GetDeviceControl, which prefers it over SelectedDevice when it belongs to
        /// that device or when no device is set.
        /// </summary>
        public static readonly DependencyProperty SelectedInterfaceProperty =
        DependencyProperty.Register("SelectedInterface", typeof(IPnInterface), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ComparisonDeviceProperty =
        DependencyProperty.Register("ComparisonDevice",typeof(IDevice), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Read only by ResetSelectedDevices, which treats null as "nothing to reset".
        /// </summary>
        public static readonly DependencyProperty SelectedDevicesProperty =
        DependencyProperty.Register("SelectedDevices", typeof(IEnumerable<IDevice>), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Filled from the ServiceLocator in the constructor outside design mode; because it is a
        /// dependency property, it can still be replaced after construction.
        /// </summary>
        public static readonly DependencyProperty MessageBoxServiceProperty =
        DependencyProperty.Register("MessageBoxService", typeof(IMessageBoxService), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EventAggregatorProperty =
        DependencyProperty.Register("EventAggregator", typeof(IEventAggregator), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsConfigurationProperty =
        DependencyProperty.Register("IsConfiguration", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsConfiguredProperty =
            DependencyProperty.Register("IsConfigured", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsComparisonProperty =
        DependencyProperty.Register("IsComparison", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowOnlineDiagInfoProperty = 
        DependencyProperty.Register("ShowOnlineDiagInfo", typeof(bool), typeof(DeviceContextMenu), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Commands are created before services are resolved, so in design mode every command
        /// exists while the service fields and properties stay null.
        /// </summary>
        public DeviceContextMenu()
        {
            // Pointing DataContext at the menu itself makes bindings in the menu items resolve
            // against these commands and flags rather than an inherited view model.
            DataContext = this;
            IndicateDeviceCommand = new RelayCommand(p => IndicateDevice());
            ShowIOCheckCommand = new RelayCommand(p => ShowIOCheck());
            OpenInBrowserCommand = new RelayCommand(p => OpenInBrowser());
            ResetSelectedDeviceCommand = new RelayCommand(p => ResetDevice());
            ShowAdvancedResetCommand = new RelayCommand(p => ShowAdvancedReset());
            ShowImRecordCommand = new RelayCommand(p => ShowImRecord());
            WakeUpDeviceCommand = new RelayCommand(p => WakeUpDevice());
            ResetSelectedDevicesCommand = new RelayCommand(p => ResetSelectedDevices());
            ConfigureDeviceCommand = new RelayCommand(p => ConfigureDevice());
            ReadRecordCommand = new RelayCommand(p => ReadRecord());
            ReadPdRealDataRecordCommand = new RelayCommand(p => ReadPdRealDataRecord());
            SetRootDeviceCommand = new RelayCommand(p => SetRootDevice());
            HighlightArDomainCommand = new RelayCommand(p => HighlightArDomain());
            SetDeviceConfigurationCommand = new RelayCommand(p => SetDeviceConfiguration());
            ResetDeviceConfigurationCommand = new RelayCommand(p => ResetDeviceConfiguration());

            PreviewMouseRightButtonUp += DeviceContextMenu_PreviewMouseRightButtonUp;

            // Skipping the ServiceLocator in the designer keeps the designer from needing a
            // configured container.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                MessageBoxService = ServiceLocator.Current.GetInstance<IMessageBoxService>();
                optionsManager = ServiceLocator.Current.GetInstance<IOptionsManagerV2>();

                deviceIndicationManager = ServiceLocator.Current.GetInstance<IDeviceIndicationManager>();

                // If the option lookup fails, DeveloperOptionsEnabled keeps its default of false.
                var result = optionsManager.GetOptionValue<bool>("DeveloperOptionsEnabled");

                if (result.IsSuccess)
                {
                    DeveloperOptionsEnabled = result.Value;
                }
            }

            Opened += DeviceContextMenu_Opened;
        }

        private void DeviceContextMenu_Opened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Created lazily on the first get, and the same instance is returned on later reads.
        /// </summary>
        public ICommand StartIpIndicateDeviceCommand
        {
            get
            {
                return startIpIndicateDeviceCommand ?? (startIpIndicateDeviceCommand = new RelayCommand(p => StartIpIndicateDevice()));
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as StartIpIndicateDeviceCommand, with its own backing
        /// field.
        /// </summary>
        public ICommand StopIpIndicateDeviceCommand
        {
            get
            {
                return stopIpIndicateDeviceCommand ?? (stopIpIndicateDeviceCommand = new RelayCommand(p => StopIpIndicateDevice()));
            }
        }

        public RelayCommand IndicateDeviceCommand { get; set; }

        public RelayCommand ShowIOCheckCommand { get; set; }

        public RelayCommand OpenInBrowserCommand { get; set; }

        public RelayCommand ConfigureDeviceCommand { get; set; }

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

        public bool IsDeviceListOnly
        {
            get { return (bool)GetValue(IsDeviceListOnlyProperty); }
            set { SetValue(IsDeviceListOnlyProperty, value); }
        }

        /// <summary>
        /// Plain CLR property set once in the constructor; it raises no change notification, so
        /// later changes are not pushed to bindings.
        /// </summary>
        public bool DeveloperOptionsEnabled { get; set; }

        public RelayCommand WakeUpDeviceCommand { get; set; }

        /// <summary>
        /// Always Collapsed, whatever the selection or mode flags.
        /// </summary>
        public Visibility ReadRecordVisible
        {
            get { return Visibility.Collapsed; }
        }

        public IDevice SelectedDevice
        {
            get { return (IDevice)GetValue(SelectedDeviceProperty); }
            set { SetValue(SelectedDeviceProperty, value); }
        }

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

        public IEnumerable<IDevice> SelectedDevices
        {
            get { return (IEnumerable<IDevice>)GetValue(SelectedDevicesProperty); }
            set { SetValue(SelectedDevicesProperty, value); }
        }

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
            get { return (bool)this.GetValue(IsConfigurationProperty); }
            set { this.SetValue(IsConfigurationProperty, value); }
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
        /// Marking the preview event handled also stops the bubbling MouseRightButtonUp from being
        /// raised for this menu.
        /// </summary>
        private void DeviceContextMenu_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right mouse click only selects device in topology viewer
            // but should not open context menu.
            e.Handled = true;
        }

        /// <summary>
        /// Passes SelectedDevice without a null check, so the indication manager receives null when
        /// nothing is selected.
        /// </summary>
        private void IndicateDevice()
        {
            deviceIndicationManager.StartIndicateDevice(SelectedDevice);
        }

        /// <summary>
        /// Like IndicateDevice, it forwards SelectedDevice unchecked and hands it to the IP-based
        /// start call.
        /// </summary>
        private void StartIpIndicateDevice()
        {
            deviceIndicationManager.StartIpIndicateDevices(SelectedDevice);
        }

        private void StopIpIndicateDevice()
        {
            deviceIndicationManager.StopIpIndicateDevices(SelectedDevice);
        }

        private void OpenInBrowser()
        {
            var deviceControl = GetDeviceControl();
            // A null result means neither a device nor an interface is selected, and nothing
            // happens.
            if (deviceControl != null)
            {
                try
                {
                    Process.Start("http://" + deviceControl.IPAddress);
                }
                catch (InvalidOperationException)
                {
                    var msg = Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ErrorMessage01;
                    MessageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserFailed, msg);
                }
                catch (Win32Exception)
                {
                    var msg = Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ErrorMessage02;
                    MessageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_WebBrowserFailed, msg);
                }
            }
        }

        /// <summary>
        /// Resolves the target through GetDeviceControl, so the reset may go to a selected
        /// interface rather than the whole device.
        /// </summary>
        private void ResetDevice()
        {
            var deviceControl = GetDeviceControl();
            if (deviceControl != null)
            {
                var result = MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDeviceTitle,
                                                            Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDeviceMsg);
                if (result == MessageBoxResult.Yes)
                {
                    // Wrapping the single target in a list lets it reuse the same
                    // OrderedResetAllEvent payload as the multi-device reset.
                    var reset = new List<IPnInterfaceBase> { deviceControl };
                    EventAggregator.GetEvent<OrderedResetAllEvent>().Publish(reset);   
                }
            }
        }

        /// <summary>
        /// Publishes only the device; the advanced reset dialog is opened by whoever subscribes to
        /// ShowAdvancedResetDialogEvent.
        /// </summary>
        private void ShowAdvancedReset()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<ShowAdvancedResetDialogEvent>().Publish(device);
            }
        }

        /// <summary>
        /// Publishes only the device; the IM record dialog is opened by the subscriber of
        /// ShowImRecordDialogEvent.
        /// </summary>
        private void ShowImRecord()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<ShowImRecordDialogEvent>().Publish(device);
            }
        }

        /// <summary>
        /// An empty, non-null SelectedDevices still shows the question and, on Yes, publishes an
        /// empty list.
        /// </summary>
        private void ResetSelectedDevices()
        {
            if (SelectedDevices != null)
            {
                var result = MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDevicesTitle,
                                                            Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_ResetDevicesMsg);
                if (result == MessageBoxResult.Yes)
                {
                    // The cast cannot fail, since GetDeviceControl assigns an IDevice to an
                    // IPnInterfaceBase without a cast; ToList takes a snapshot, so later changes
                    // to SelectedDevices do not alter the published list.
                    var resetDevices = SelectedDevices.Select(selectedDevice => (IPnInterfaceBase)selectedDevice).ToList();
                    EventAggregator.GetEvent<OrderedResetAllEvent>().Publish(resetDevices);
                }
            }
        }

        /// <summary>
        /// Unlike the other configuration actions, it asks no question and may publish an interface
        /// instead of the device.
        /// </summary>
        private void ConfigureDevice()
        {
            var deviceControl = GetDeviceControl();
            if (deviceControl != null)
            {
                EventAggregator.GetEvent<ConfigureDeviceEvent>().Publish(deviceControl);
            }
        }

        /// <summary>
        /// Publishes the device for the topology side, with no confirmation step.
        /// </summary>
        private void SetRootDevice()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<SetRootDeviceEvent>().Publish(device);
            }
        }

        private void ShowIOCheck()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<ShowIoCheckEvent>().Publish(device);
            }
        }

        /// <summary>
        /// Confirms with the assign-device-name texts and publishes SetDeviceConfigurationEvent
        /// only on Yes; any other answer does nothing.
        /// </summary>
        private void SetDeviceConfiguration()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                var result = MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_AssignDeviceNameTitle,
                                           Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_AssignDeviceNameMsg);
                if(result == MessageBoxResult.Yes)
                    EventAggregator.GetEvent<SetDeviceConfigurationEvent>().Publish(device);
            }
        }

        /// <summary>
        /// Chooses the target for the interface-aware commands. Example: if device D has interfaces
        /// [I1] and I1 is selected, the result is I1; if I2 (not in D) is selected, the result is
        /// D; if no device is set, the result is SelectedInterface, which is null when that is
        /// unset too.
        /// </summary>
        private IPnInterfaceBase GetDeviceControl()
        {
            IPnInterfaceBase deviceControl = SelectedDevice;
            // The interface wins only when it is a member of the selected device's Interfaces, so
            // a stale interface from another device is ignored.
            if (SelectedDevice == null || (SelectedInterface != null && SelectedDevice.Interfaces.Contains(SelectedInterface)))
            {
                deviceControl = SelectedInterface;
            }

            return deviceControl;
        }

        /// <summary>
        /// Publishes ReadRecordEvent for the device; its menu item's visibility is bound elsewhere,
        /// and ReadRecordVisible above is always Collapsed.
        /// </summary>
        private void ReadRecord()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<ReadRecordEvent>().Publish(device);
            }
        }

        /// <summary>
        /// Same pattern as ReadRecord, but it publishes ReadPdRealDataRecordEvent.
        /// </summary>
        private void ReadPdRealDataRecord()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<ReadPdRealDataRecordEvent>().Publish(device);
            }
        }

        /// <summary>
        /// HighlightArDomain is used directly as the event type here, and its payload is the
        /// selected device.
        /// </summary>
        private void HighlightArDomain()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<HighlightArDomain>().Publish(device);
            }
        }

        /// <summary>
        /// Asks with the remove-configuration texts and publishes ResetDeviceConfigurationEvent
        /// only on Yes.
        /// </summary>
        private void ResetDeviceConfiguration()
        {
            var device = SelectedDevice;
            if(device != null)
            {
                var result = MessageBoxService.ShowQuestion(Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_RemoveConfigurationTitle,
                                           Properties.Resources.Msg_DorroroGuiCommon_DeviceContextMenu_RemoveConfigurationMsg);
                if (result == MessageBoxResult.Yes)
                    EventAggregator.GetEvent<ResetDeviceConfigurationEvent>().Publish(device);
            }
        }

        /// <summary>
        /// Publishes the device without confirmation; any waking is left to the WakeUpDeviceEvent
        /// subscriber.
        /// </summary>
        private void WakeUpDevice()
        {
            var device = SelectedDevice;
            if (device != null)
            {
                EventAggregator.GetEvent<WakeUpDeviceEvent>().Publish(device);
            }
        }
    }
}
