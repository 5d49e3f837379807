namespace Dorroro.Gui.Common.Dialogs.Views
{
	using System.Windows;

	using Dorroro.Domain;
	using Dorroro.Gui.Common.Dialogs.ViewModels;

	using Velteza.UI.Common.Controls;

	/// <summary>
	/// Interaction logic for ImRecordsWindow.xaml
	/// </summary>
	public partial class ImRecordsWindow : ResizableDialog
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImRecordsWindow" /> class.
		/// </summary>
		/// <param name="imRecordsViewModel">The View Model to use.</param>
		public ImRecordsWindow(ImRecordsViewModel imRecordsViewModel)
		{
			// The view model is assigned before InitializeComponent, so bindings created while the
			// XAML loads already resolve against it.
			DataContext = imRecordsViewModel;
			InitializeComponent();
		}

		/// <summary>
		/// Updates the data.
		/// </summary>
		/// <param name="device">The device.</param>
		public void UpdateData(IDevice device)
		{
			// This does nothing when the DataContext is not an ImRecordsViewModel. It assumes the
			// view model's Data is non-null.
			var viewModel = DataContext as ImRecordsViewModel;
			if (viewModel != null)
			{
				viewModel.Data.Device = device;
			}
		}

		/// <summary>
		/// Handles the Loaded event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			((ImRecordsViewModel)DataContext).CloseWindow += ImRecordsWindow_CloseWindow;
		}

		/// <summary>
		/// Handles the Unloaded event of the Dialog control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			((ImRecordsViewModel)DataContext).CloseWindow -= ImRecordsWindow_CloseWindow;
		}

		#region Event Handling Methods

		/// <summary>
		/// Closes the window when the view model requests it.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ImRecordsWindow_CloseWindow(object sender, System.EventArgs e)
		{
			// The view model raises CloseWindow, and this handler ends the dialog. The
			// subscription is made in Loaded and removed in Unloaded, so the view model does not
			// keep a reference to this window.
			Close();
		}

		#endregion
	}
}
