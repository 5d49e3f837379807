/*
 * Code-behind for the topology workspace. It binds to the injected view model and copies each new
 * size of its main grid into the view model's Layout.
 */
using System.Windows.Controls;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for TopologyWorkspace.xaml
	/// </summary>
	public partial class TopologyWorkspace : UserControl
	{
		private TopologyWorkspaceViewModel viewModel;

		public TopologyWorkspace(TopologyWorkspaceViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.viewModel = viewModel;
			InitializeComponent();
		}

		private void Grid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			// Width and height are copied on every size change; the null check skips this if no
			// view model was given.
			if (this.viewModel != null)
			{
				this.viewModel.Layout.MainGridWidth = e.NewSize.Width;
				this.viewModel.Layout.MainGridHeight = e.NewSize.Height;
			}

		}
	}
}
