/*
 * Code-behind for a device configuration dialog that creates a DeviceConfigurationViewModel, works
 * out which device and interface to show, and passes those choices on to the view model.
 * UpdateData sets Topology, then Device and possibly PnInterface, then ConfiguredDevices. Each
 * property setter both stores its value and pushes it to the view model, so the view model must
 * already be the DataContext. Loaded selects default radio buttons and subscribes to the view
 * model's CloseWindow. Keyboard and mouse handlers move focus through the IP address, mask and
 * router fields and ask the view model to check the mask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Dialogs.ViewModels;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    /// <summary>
	/// Interaction logic for DeviceConfigurationWindow.xaml
	/// </summary>
	public partial class DeviceConfigurationWindow : ResizableDialog
	{
        /// <summary>
        /// Device and PnInterface are dependency properties that XAML can bind to; Topology and
        /// ConfiguredDevices are plain properties.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty =
           DependencyProperty.Register("Device", typeof(IPnInterfaceBase), typeof(DeviceConfigurationWindow),
                                       new UIPropertyMetadata(null));

        public static readonly DependencyProperty PnInterfaceProperty =
           DependencyProperty.Register("PnInterface", typeof(IPnInterface), typeof(DeviceConfigurationWindow),
                                       new UIPropertyMetadata(null));

        public DeviceConfigurationWindow(ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager)
        {
            // Outside the designer the view model is assigned before InitializeComponent, so
            // bindings resolve against it as soon as the XAML loads.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = new DeviceConfigurationViewModel(communicationManager, deviceIndicationManager);
            }
            InitializeComponent();
        }

        private Topology topology;

        /// <summary>
        /// Updates the data of the device configuration window.
        /// </summary>
        /// <param name="device">The device for configuration</param>
        /// <param name="configurationEntries">The stored device configurations</param>
        /// <param name="topology">The topology</param>
        public void UpdateData(IPnInterfaceBase device, Topology topology, IEnumerable<Device> configurationEntries)
        {
            Topology = topology;

            // A chassis member interface is resolved to the topology device that has an interface
            // whose MAC equals the member's ChassisId; if none matches, Device keeps its previous
            // value.
            if(device is IPnInterface)
            {
                // device is a ChassisMember device -> look for root device
                var parent = topology.DeviceCollection.FirstOrDefault(p => p.Interfaces.Any(s => s.MAC == device.ChassisId));

                if(parent != null)
                {
                    Device = parent;
                }

                var chassisMemberDevice = device as IPnInterface;

                // Only online devices can be parameterized
                if(chassisMemberDevice.IsOnline)
                {
                    // Offline members leave SelectedInterface in the view model unchanged.
                    PnInterface = chassisMemberDevice;
                }
            }
            else
            {
                // Any other input is cast to IDevice; an object that is not an IDevice yields null
                // here.
                Device = device as IDevice;
            }

            // Closes the window when no device could be resolved; the method still goes on to
            // assign ConfiguredDevices.
            if(Device == null)
            {
                Close();
            }

            ConfiguredDevices = configurationEntries;
        }

        /// <summary>
        /// The setter writes the dependency property and mirrors the value into the view model;
        /// calling SetValue directly on DeviceProperty would skip the view model.
        /// </summary>
        public IDevice Device
        {
            get { return (IDevice) GetValue(DeviceProperty); }
            set
            {
                SetValue(DeviceProperty, value);
                ((DeviceConfigurationViewModel)DataContext).Device = value;
            }
        }

        public IPnInterface PnInterface
        {
            get { return (IPnInterface)GetValue(PnInterfaceProperty); }
            set
            {
                SetValue(PnInterfaceProperty, value);
                ((DeviceConfigurationViewModel) DataContext).SelectedInterface = value;
            }
        }

        /// <summary>
        /// Backed by a local field; the getter returns that field, not the view model's value.
        /// </summary>
        public Topology Topology
        {
            get { return topology; }
            set
            {
                topology = value;
                ((DeviceConfigurationViewModel) DataContext).Topology = value;
            }
        }

        /// <summary>
        /// Has no local storage; reads and writes go straight to the view model.
        /// </summary>
        public IEnumerable<Device> ConfiguredDevices {
            get
            {
                return ((DeviceConfigurationViewModel) DataContext).ConfiguredDevices;
            }
            set
            {
                ((DeviceConfigurationViewModel) DataContext).ConfiguredDevices = value;
            }
        }

        #region Eventhandlers
        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Static IP configuration and MAC address options are selected again each time the
            // window loads.
            rbStaticIpConfiguration.IsChecked = true;
            rbMacAddress.IsChecked = true;

            ((DeviceConfigurationViewModel)DataContext).CloseWindow += DeviceConfigurationWindow_CloseWindow;
        }

        /// <summary>
        /// Closes this window whenever the view model raises CloseWindow.
        /// </summary>
        void DeviceConfigurationWindow_CloseWindow(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Does nothing if DataContext is not a DeviceConfigurationViewModel; otherwise runs
        /// CheckMaskCommand with a null parameter.
        /// </summary>
        private void CheckNetworkMask()
        {
            var vm = DataContext as DeviceConfigurationViewModel;
            if(vm != null)
            {
                vm.CheckMaskCommand.Execute(null);
            }
        }

        /// <summary>
        /// On Tab while a field's IsLast is true, focus moves around a ring: IP address to mask
        /// after checking the mask, mask to router, and router back to IP address.
        /// </summary>
        private void IPAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && e.Key != Key.OemPeriod)
            {
                if (sender == ipAddress && ipAddress.IsLast)
                {
                    CheckNetworkMask();
                    mask.SetFirstFocus();
                }

                if (sender == mask && mask.IsLast)
                {
                    router.SetFirstFocus();
                }

                if (sender == router && router.IsLast)
                {
                    ipAddress.SetFirstFocus();
                }
            }
        }

        /// <summary>
        /// Releasing the left mouse button over the mask field also triggers the mask check.
        /// </summary>
        private void Mask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckNetworkMask();
        }
        #endregion
    }
}
