using System.Windows.Controls;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;
using Prism.Regions;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	// Use the ViewSortHint to sort the views (order in region).
	/// <summary>
	/// Interaction logic for TopologyModuleDescriptionView.xaml
	/// </summary>
	[ViewSortHint("01")]
	public partial class TopologyModuleDescriptionView : UserControl
	{
		/// <summary>
		/// The description view shares the navigation button's view model type; sort hint "01"
		/// orders it within its region.
		/// </summary>
		public TopologyModuleDescriptionView(TopologyNavigationButtonViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
