/*
 * Shows the version dialog bound to VersionViewModel. The window closes itself when the view model
 * raises CloseWindow, and that handler is attached on load and removed on unload.
 */
using System.Diagnostics;
using Dorroro.Gui.Dialogs.ViewModels;
using Velteza.UI.Common.Controls;
using System.Windows;
using System.Windows.Navigation;

namespace Dorroro.Gui.Dialogs.Views
{
    public partial class VersionWindow : ResizableDialog
    {
        private VersionViewModel viewModel;

        public VersionWindow(VersionViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            this.viewModel = viewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.CloseWindow += VersionWindow_CloseWindow;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.CloseWindow -= VersionWindow_CloseWindow;
        }

        private void VersionWindow_CloseWindow(object sender, System.EventArgs e)
        {
            base.Close();
        }

		/// <summary>
		/// Hands the hyperlink's URI string to Process.Start; the event is not marked handled, and
		/// exceptions from the start are not caught here.
		/// </summary>
		private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.ToString());
		}
	}
}
