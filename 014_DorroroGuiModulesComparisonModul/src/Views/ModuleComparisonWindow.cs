/*
 * Dialog window that builds its own ModuleComparisonViewModel from the data manager instead of
 * receiving one by injection. Like the configuration window, it closes when the view model raises
 * CloseWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Controls;
namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
	public partial class ModuleComparisonWindow : ResizableDialog
	{
		public ModuleComparisonWindow(IComparisonDataManager comparisonGuiManager)
		{
			InitializeComponent();
			ModuleComparisonViewModel viewModel = new ModuleComparisonViewModel(comparisonGuiManager);
			base.DataContext = viewModel;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			((DialogViewModelBase)base.DataContext).CloseWindow += new EventHandler<EventArgs>(ModuleComparisonWindow_CloseWindow);
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			((DialogViewModelBase)base.DataContext).CloseWindow -= new EventHandler<EventArgs>(ModuleComparisonWindow_CloseWindow);
		}

		private void ModuleComparisonWindow_CloseWindow(object sender, EventArgs e)
		{
			((Window)this).Close();
		}

		/// <summary>
		/// Sets FirstScrollbar's vertical offset to SecondScrollbar's, so the first follows the
		/// second vertically; horizontal offsets are left unsynchronized.
		/// </summary>
		private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			FirstScrollbar.ScrollToVerticalOffset(SecondScrollbar.VerticalOffset);
		}
	}
}
