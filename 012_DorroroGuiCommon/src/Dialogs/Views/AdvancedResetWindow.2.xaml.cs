using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Dialogs.ViewModels;
using System;
using System.Windows;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for AdvancedResetWindow.xaml
    /// </summary>
    public partial class AdvancedResetWindow : ResizableDialog
    {
        /// <summary>
        /// The view model is supplied from outside and set before InitializeComponent so bindings
        /// see it from the start.
        /// </summary>
        public AdvancedResetWindow(AdvancedResetViewModel advancedResetViewModel)
        {
            DataContext = advancedResetViewModel;
            InitializeComponent();
        }

        public void UpdateData(IDevice device)
        {
            // Does nothing when the DataContext is not an AdvancedResetViewModel.
            var vm = DataContext as AdvancedResetViewModel;
            if(vm != null)
            {
                vm.Device = device;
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
            ((AdvancedResetViewModel)DataContext).CloseWindow += DeviceConfigurationWindow_CloseWindow;
        }

        /// <summary>
        /// Closes the window when the view model raises CloseWindow. Subscribed in Window_Loaded.
        /// </summary>
        void DeviceConfigurationWindow_CloseWindow(object sender, EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
