using System.Windows.Controls;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;
using Prism.Regions;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for TopologyNavigationButton.xaml
	/// </summary>
	[ViewSortHint("01")]
	public partial class TopologyNavigationButton : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TopologyNavigationButton"/> class.
		/// </summary>
		public TopologyNavigationButton( TopologyNavigationButtonViewModel viewModel )
		{
			// Sort hint "01" orders this button in the top toolbar region it is registered with.
			this.DataContext = viewModel;
			InitializeComponent();
		}
	}
}
