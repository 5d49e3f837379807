namespace Dorroro.Gui.Common.Dialogs.Views
{
	using System.Windows;

	using Velteza.UI.Common.Controls;

	/// <summary>
	/// Interaction logic for NetworkParamsResetConfirmationWindow.xaml
	/// </summary>
	public partial class NetworkParamsResetConfirmationWindow : ResizableDialog
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkParamsResetConfirmationWindow" /> class.
		/// </summary>
		public NetworkParamsResetConfirmationWindow()
		{
			// In the XAML, Set is the default button and Cancel is the cancel button, so Enter
			// triggers Set and Escape triggers Cancel. No DataContext is assigned here.
			InitializeComponent();
		}

		/// <summary>
		/// Handles the Loaded event of the Dialog control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
