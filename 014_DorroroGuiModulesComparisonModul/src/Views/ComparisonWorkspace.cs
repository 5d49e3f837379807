/*
 * Hosts the comparison workspace view and keeps the view model's layout informed of the main
 * grid's current size.
 */
using System.Windows;
using System.Windows.Controls;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
	public partial class ComparisonWorkspace : UserControl
	{
		private ComparisonWorkspaceViewModel viewModel;

		public ComparisonWorkspace(ComparisonWorkspaceViewModel viewModel)
		{
			this.viewModel = viewModel;
			InitializeComponent();
			((FrameworkElement)this).DataContext = viewModel;
		}

		/// <summary>
		/// Copies the grid's new width and height into the view model's layout; skipped when no
		/// view model was supplied.
		/// </summary>
		private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (viewModel != null)
			{
				viewModel.Layout.MainGridWidth = e.NewSize.Width;
				viewModel.Layout.MainGridHeight = e.NewSize.Height;
			}
		}
	}
}
