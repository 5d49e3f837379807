/*
 * Code-behind for the topology toolbar, which only sets the injected view model as its DataContext
 * before the XAML is loaded.
 */
using System.Windows.Controls;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for TopologyToolbar.xaml
	/// </summary>
	public partial class TopologyToolbar : UserControl
	{
		public TopologyToolbar(TopologyToolbarViewModel viewModel)
		{
			DataContext = viewModel;

			InitializeComponent();
		}
	}
}
