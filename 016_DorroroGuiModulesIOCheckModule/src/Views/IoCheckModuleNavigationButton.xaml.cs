/*
 * Code-behind for the module navigation button. It binds to its own view model, and sort hint "20"
 * places it after views with lower hints in the same region.
 */
using System.Windows.Controls;
using Prism.Regions;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
     [ViewSortHint("20")]
    public partial class IoCheckModuleNavigationButton : UserControl
    {
        public IoCheckModuleNavigationButton(IoCheckModuleNavigationButtonViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
