using Dorroro.Gui.Modules.TopologyModule.ViewModels;
using Prism.Regions;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for TopologyModuleNavigationButton.xaml
	/// </summary>
	[ViewSortHint("10")]
	public partial class TopologyModuleNavigationButton : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TopologyModuleNavigationButton"/> class.
		/// </summary>
		public TopologyModuleNavigationButton(TopologyModuleNavigationButtonViewModel viewModel)
		{
			// Here DataContext is set after InitializeComponent, so bindings first evaluate
			// without a source and update once it is set.
			InitializeComponent();
			this.DataContext = viewModel;
		}
	}
}
