/*
 * Hosts the IM records dialog for an ImRecordsViewModel. The window subscribes to the view model's
 * CloseWindow on Loaded and unsubscribes on Unloaded, so the view model can close it. UpdateData
 * retargets an open window to another device.
 */
using System;
using System.Windows;
using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Dialogs.ViewModels;

namespace Dorroro.Gui.Common.Dialogs.Views
{
    public partial class ImRecordsWindow : ResizableDialog
    {
        public ImRecordsWindow(ImRecordsViewModel imRecordsViewModel)
        {
            // Setting DataContext before InitializeComponent means bindings see the view model
            // from their first evaluation.
            DataContext = imRecordsViewModel;
            InitializeComponent();
        }

        public void UpdateData(IDevice device)
        {
            var viewModel = this.DataContext as ImRecordsViewModel;
            if(viewModel != null)
                viewModel.Data.Device = device;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ImRecordsViewModel)DataContext;
            viewModel.CloseWindow += ImRecordsWindow_CloseWindow;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ImRecordsViewModel)DataContext;
            viewModel.CloseWindow -= ImRecordsWindow_CloseWindow;
        }

        private void ImRecordsWindow_CloseWindow(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
