/*
 * Code-behind for a second network configuration dialog, backed by a
 * NewDeviceConfigurationViewModel built from a DCP network-parameter manager, a message box
 * service, the event aggregator and a language manager. It has no CLR wrappers for its dependency
 * properties, so data reaches it through bindings and the view model. Loading pauses continuous
 * device reading and closing resumes it, as in DeviceConfigurationWindow, and Tab cycles focus
 * through the address fields.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Dialogs.ViewModels;
using Dorroro.Gui.Common.Events;
using Prism.Events;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    public partial class NewDeviceConfigurationWindow
    {
        #region Constants and Fields


        /// <summary>
        /// Owner type is NewDeviceConfigurationWindow; with no wrapper property, it is used only
        /// through bindings or GetValue/SetValue.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(IPnInterfaceBase),
                                                                                               typeof(NewDeviceConfigurationWindow),
                                                                                               new UIPropertyMetadata(null));


        public static readonly DependencyProperty PnInterfaceProperty =
            DependencyProperty.Register("PnInterface", typeof (IPnInterface), typeof (NewDeviceConfigurationWindow),
                new UIPropertyMetadata(null));

        #endregion


        private readonly IEventAggregator eventAggregator;

        #region Constructors and Destructors

        /// <summary>
        /// The view model is assigned before InitializeComponent so XAML bindings find it; the
        /// designer skips it.
        /// </summary>
        public NewDeviceConfigurationWindow(IDcpSetNetworkParametersManager communicationManager, IMessageBoxService messageBoxService, IEventAggregator eventAggregator, ILanguageManager languageManager)
        {
            this.eventAggregator = eventAggregator;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = new NewDeviceConfigurationViewModel(communicationManager, messageBoxService, eventAggregator, languageManager);
            }
            InitializeComponent();
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Publishing true pauses continuous reading; the CloseWindow subscription is made here,
        /// after the view model exists.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(true);
            rbStaticIpConfiguration.IsChecked = true;
            rbMacAddress.IsChecked = true;

            ((NewDeviceConfigurationViewModel) DataContext).CloseWindow += DeviceConfigurationWindow_CloseWindow;
        }

        /// <summary>
        /// False is published before Close so reading resumes as the dialog ends.
        /// </summary>
        private void DeviceConfigurationWindow_CloseWindow(object sender, System.EventArgs e)
        {
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(false);
            Close();
        }

        private void CheckNetworkMask()
        {
            var vm = DataContext as NewDeviceConfigurationViewModel;
        }

        /// <summary>
        /// When a field reports IsLast on Tab, focus moves address to mask, mask to router, router
        /// back to address, with no mask check.
        /// </summary>
        private void IPAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // not work anymore since MVVM change....
            if (e.Key == Key.Tab && e.Key != Key.OemPeriod)
            {
                if (sender == ipAddress && ipAddress.IsLast)
                {
                    mask.SetFirstFocus();
                }

                if (sender == mask && mask.IsLast)
                    router.SetFirstFocus();

                if (sender == router && router.IsLast)
                    ipAddress.SetFirstFocus();
            }
        }

        private void Mask_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion
    }
}
