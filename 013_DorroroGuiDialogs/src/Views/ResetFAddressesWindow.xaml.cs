/*
 * Hosts ResetFAddressesViewModel in a resizable dialog. While the window is loaded, it has
 * published DeviceDetailsContinuousReadingDisableEvent with true, and on unload it publishes
 * false. Between load and unload it closes itself when the view model raises CloseWindow.
 * UpdateData passes the device to the view model, so it must run before the user starts a reset.
 */
using System.Windows;
using Prism.Events;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Dialogs.ViewModels;
using Velteza.UI.Common.Controls;

namespace Dorroro.Gui.Dialogs.Views
{
	public partial class ResetFAddressesWindow : ResizableDialog
	{
		private ResetFAddressesViewModel viewModel;
		private IEventAggregator eventAggregator;

		public ResetFAddressesWindow(ResetFAddressesViewModel viewModel, IEventAggregator eventAggregator)
		{
			this.InitializeComponent();

			this.eventAggregator = eventAggregator;
			this.DataContext = viewModel;
			this.viewModel = viewModel;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(true);
			// The handler is attached on load and removed on unload, so the view model does not
			// keep a reference to a window that has been unloaded.
			this.viewModel.CloseWindow += VersionWindow_CloseWindow;
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			this.eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(false);
			this.viewModel.CloseWindow -= VersionWindow_CloseWindow;
		}

		private void VersionWindow_CloseWindow(object sender, System.EventArgs e)
		{
			base.Close();
		}

		internal void  UpdateData(IDevice device)
		{
			this.viewModel.SelectedDevice = device;
		}
	}
}
