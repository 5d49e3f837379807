/*
 * Description view for the settings module, bound to the navigation button's view model; the sort
 * hint "40" orders it among the views in its region.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;
using Prism.Regions;

namespace Dorroro.Gui.Modules.Settings.Views
{
    [ViewSortHint("40")]
    public partial class SettingsModuleDescriptionView : UserControl
    {
        public SettingsModuleDescriptionView(SettingsNavigationButtonViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
