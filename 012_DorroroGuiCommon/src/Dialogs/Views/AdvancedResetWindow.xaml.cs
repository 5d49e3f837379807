/*
 * Hosts an AdvancedResetViewModel as its DataContext. The constructor assigns the view model
 * before InitializeComponent, so XAML bindings find it while the markup loads. UpdateData replaces
 * the view model's Device. Once Window_Loaded runs, the window closes itself whenever the view
 * model raises CloseWindow.
 */
using System;
using System.Windows;

using Velteza.UI.Common.Controls;

using Dorroro.Domain;
using Dorroro.Gui.Common.Dialogs.ViewModels;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for AdvancedResetWindow.xaml
    /// </summary>
    public partial class AdvancedResetWindow : ResizableDialog
    {
        public AdvancedResetWindow(AdvancedResetViewModel advancedResetViewModel)
        {
            DataContext = advancedResetViewModel;
            InitializeComponent();
        }

        public void UpdateData(IDevice device)
        {
            // If the DataContext has been replaced by another type, the pattern check fails and
            // UpdateData does nothing.
            if (DataContext is AdvancedResetViewModel advancedResetViewModel)
            {
                advancedResetViewModel.Device = device;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((AdvancedResetViewModel)DataContext).CloseWindow += DeviceConfigurationWindow_CloseWindow;
        }

        private void DeviceConfigurationWindow_CloseWindow(object sender, EventArgs e)
        {
            Close();
        }

    }
}
