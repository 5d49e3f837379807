/*
 * Code-behind for the connection indicator view. The injected view model becomes the DataContext
 * before InitializeComponent, so bindings find it when the XAML loads.
 */
using System.Windows.Controls;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for TopologyConnectionIndicatorView.xaml
	/// </summary>
	public partial class TopologyConnectionIndicatorView : UserControl
	{
		public TopologyConnectionIndicatorView(TopologyConnectionIndicatorViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
