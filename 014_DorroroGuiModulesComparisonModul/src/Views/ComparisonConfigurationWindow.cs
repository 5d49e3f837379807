/*
 * Dialog window for the comparison settings that takes its view model by injection. It closes
 * itself when the view model raises CloseWindow.
 */
using System;
using System.Windows;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Controls;
namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
	public partial class ComparisonConfigurationWindow : ResizableDialog
	{
		public ComparisonConfigurationWindow(ComparisonConfigurationViewModel viewModel)
		{
			InitializeComponent();
			base.DataContext = viewModel;
		}

		/// <summary>
		/// Subscribed on load and removed on unload, so the view model does not keep a handler
		/// pointing at a closed window.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			((DialogViewModelBase)base.DataContext).CloseWindow += ExportWindowCloseWindow;
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			((DialogViewModelBase)base.DataContext).CloseWindow -= ExportWindowCloseWindow;
		}

		private void ExportWindowCloseWindow(object sender, EventArgs e)
		{
			((Window)this).Close();
		}
	}
}
