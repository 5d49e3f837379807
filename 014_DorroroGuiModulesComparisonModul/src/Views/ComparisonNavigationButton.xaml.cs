/*
 * Navigation button view that receives its view model through the constructor and uses it as its
 * data context, with a Prism sort hint that orders it among views in its region.
 */
using Prism.Regions;

using Dorroro.Gui.Modules.ComparisonModule.ViewModels;

namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
    /// <summary>
    /// Interaction logic for ComparisonNavigationButton.xaml
    /// </summary>
    [ViewSortHint("03")]
    public partial class ComparisonNavigationButton
    {
        public ComparisonNavigationButton(ComparisonNavigationButtonViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
