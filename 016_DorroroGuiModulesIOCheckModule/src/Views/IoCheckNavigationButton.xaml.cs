/*
 * Code-behind for the navigation button that the container resolves by name. It binds to
 * IoCheckNavigationButtonViewModel and carries sort hint "10".
 */
using System.Windows.Controls;
using Prism.Regions;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    [ViewSortHint("10")]
    public partial class IoCheckNavigationButton : UserControl
    {
        public IoCheckNavigationButton(IoCheckNavigationButtonViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
