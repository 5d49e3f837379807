/*
 * Shows the export dialog for UnifiedExportViewModel. It closes itself when the view model raises
 * CloseWindow, with the handler attached on load and removed on unload. Both handlers cast
 * DataContext to DialogViewModelBase, so the DataContext must stay a view model of that type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Dialogs.ViewModels;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Controls;

namespace Dorroro.Gui.Dialogs.Views
{
    public partial class UnifiedExportWindow : ResizableDialog
    {
        public UnifiedExportWindow(UnifiedExportViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            ((DialogViewModelBase)this.DataContext).CloseWindow += ExportWindowCloseWindow;
        }

        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            ((DialogViewModelBase)this.DataContext).CloseWindow -= ExportWindowCloseWindow;
        }

        private void ExportWindowCloseWindow(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event scrolls the text box by one line, whatever the size of Delta:
            // negative scrolls down, positive scrolls up, and zero does nothing. e.Handled is left
            // unset, so the event keeps bubbling.
            if (sender is TextBox textBox)
            {
                if (e.Delta < 0) textBox.LineDown();
                if (e.Delta > 0) textBox.LineUp();
            }
        }
    }
}
