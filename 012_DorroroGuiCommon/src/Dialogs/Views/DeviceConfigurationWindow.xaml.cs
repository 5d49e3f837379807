/*
 * Code-behind for a WPF dialog that edits a device's network settings, backed by a
 * DeviceConfigurationViewModel that is created as DataContext outside the designer. Each property
 * the window is given is forwarded into that view model. Callers hand in data through UpdateData,
 * which finds the owning device in the topology when given an interface and closes the window if
 * no device results. On load it publishes DeviceDetailsContinuousReadingDisableEvent with true;
 * when the view model raises CloseWindow, it publishes false and closes, so continuous reading
 * pauses only while the dialog is open. Tab cycles focus through the address, mask and router
 * fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Dialogs.ViewModels;
using Dorroro.Gui.Common.Events;
using Prism.Events;
using Device = Dorroro.Domain.Device;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    public partial class DeviceConfigurationWindow
    {
        #region Constants and Fields


        /// <summary>
        /// Owner type is DeviceConfigurationWindow; the Device property below reads and writes this
        /// value and also copies it into the view model.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(IPnInterfaceBase),
                                                                                               typeof(DeviceConfigurationWindow),
                                                                                               new UIPropertyMetadata(null));


        public static readonly DependencyProperty PnInterfaceProperty =
            DependencyProperty.Register("PnInterface", typeof (IPnInterface), typeof (DeviceConfigurationWindow),
                new UIPropertyMetadata(null));

        #endregion


        private readonly IEventAggregator eventAggregator;
        private Topology topology;

        #region Constructors and Destructors

        /// <summary>
        /// The view model is assigned before InitializeComponent so XAML bindings find it as the
        /// tree is built; the setters and handlers below cast DataContext and rely on this view
        /// model being present.
        /// </summary>
        public DeviceConfigurationWindow(ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, IEventAggregator eventAggregator, INetworkCoreManager networkCoreManager)
        {
            this.eventAggregator = eventAggregator;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = new DeviceConfigurationViewModel(communicationManager, deviceIndicationManager, networkCoreManager);
            }
            InitializeComponent();
        }

        #endregion

        #region Properties

        public IDevice Device
        {
            get { return (IDevice) GetValue(DeviceProperty); }
            // Only assignments through this CLR setter reach the view model; a binding that sets
            // DeviceProperty directly updates the dependency property alone.
            set
            {
                SetValue(DeviceProperty, value);
                ((DeviceConfigurationViewModel) DataContext).Device = value;
            }
        }

        public IPnInterface PnInterface
        {
            get { return (IPnInterface) GetValue(PnInterfaceProperty); }
            set
            {
                SetValue(PnInterfaceProperty, value);
                ((DeviceConfigurationViewModel) DataContext).SelectedInterface = value;
            }
        }

        /// <summary>
        /// Held in a plain field rather than a dependency property, then forwarded to the view
        /// model.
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
        /// Nothing is stored on the window; reads and writes go straight to the view model.
        /// </summary>
        public IEnumerable<Device> ConfiguredDevices
        {
            get { return ((DeviceConfigurationViewModel) DataContext).ConfiguredDevices; }
            set { ((DeviceConfigurationViewModel) DataContext).ConfiguredDevices = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Topology is set first so the view model has it before Device and PnInterface arrive.
        /// Example: an IPnInterface whose ChassisId equals the MAC of an interface of device D
        /// gives Device = D, and PnInterface is set only if that interface IsOnline. Any other
        /// argument is cast with as and becomes null if it is not an IDevice.
        /// </summary>
        public void UpdateData(IPnInterfaceBase device, Topology topology, IEnumerable<Device> configurationEntries)
        {
            Topology = topology;
            if (device is IPnInterface)
            {
                // The first device with any interface whose MAC matches the ChassisId wins; with
                // no match Device keeps its earlier value.
                var dev = topology.DeviceCollection.FirstOrDefault(p=> p.Interfaces.Any(s=>s.MAC == device.ChassisId));
                if (dev != null)
                {
                    Device = dev;
                }

                var pnInterface = device as IPnInterface;
                if (pnInterface.IsOnline)
                {
                    PnInterface = pnInterface;
                }
            }
            else
            {
                Device = device as IDevice;
            }

            // The getter reads the dependency property, so this also closes when no match was
            // found and no device had been set before.
            if (Device == null) 
                Close();

            ConfiguredDevices = configurationEntries;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Sets the default radio choices and subscribes to CloseWindow once the window is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(true);
            rbStaticIpConfiguration.IsChecked = true;
            rbMacAddress.IsChecked = true;

            ((DeviceConfigurationViewModel) DataContext).CloseWindow += DeviceConfigurationWindow_CloseWindow;
        }

        private void DeviceConfigurationWindow_CloseWindow(object sender, System.EventArgs e)
        {
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(false);
            Close();
        }

        /// <summary>
        /// The null-conditional call skips the check when DataContext is not this view model type.
        /// </summary>
        private void CheckNetworkMask()
        {
            var vm = DataContext as DeviceConfigurationViewModel;
            vm?.CheckMaskCommand.Execute(null);
        }

        /// <summary>
        /// When a field reports IsLast on Tab, focus moves on: address to mask (checking the mask
        /// first), mask to router, router back to address.
        /// </summary>
        private void IPAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // not work anymore since MVVM change....
            if (e.Key == Key.Tab && e.Key != Key.OemPeriod)
            {
                if (sender == ipAddress && ipAddress.IsLast)
                {
                    CheckNetworkMask();
                    mask.SetFirstFocus();
                }

                if (sender == mask && mask.IsLast)
                    router.SetFirstFocus();

                if (sender == router && router.IsLast)
                    ipAddress.SetFirstFocus();
            }
        }

        /// <summary>
        /// Clicking into the mask runs the same mask check as tabbing out of the address.
        /// </summary>
        private void Mask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CheckNetworkMask();
        }
        #endregion
    }
}
