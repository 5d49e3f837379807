/*
 * Code-behind for the module description view. It binds to IoCheckNavigationButtonViewModel, the
 * same view model type as IoCheckNavigationButton, and sort hint "10" orders it within its region.
 */
using System.Windows.Controls;
using Prism.Regions;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    [ViewSortHint("10")]
    public partial class IoCheckModuleDescriptionView : UserControl
    {
        public IoCheckModuleDescriptionView(IoCheckNavigationButtonViewModel IoCheckNavigationButtonViewModel)
        {
            this.InitializeComponent();
            this.DataContext = IoCheckNavigationButtonViewModel;
        }
    }
}
