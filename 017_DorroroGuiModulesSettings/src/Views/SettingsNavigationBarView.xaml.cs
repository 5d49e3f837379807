/*
 * Settings navigation bar, bound to its injected view model; the sort hint "00" sorts it before
 * views with higher hints in its region.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;
using Prism.Regions;

namespace Dorroro.Gui.Modules.Settings.Views
{
    [ViewSortHint("00")]
    public partial class SettingsNavigationBarView : UserControl
    {
        public SettingsNavigationBarView(SettingsNavigationBarViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
