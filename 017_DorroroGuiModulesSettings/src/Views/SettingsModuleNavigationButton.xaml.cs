/*
 * Settings entry in the main navigation bar, bound to the view model whose command records a
 * statistic and opens the settings workspace; the sort hint "50" orders it among sibling views.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace Dorroro.Gui.Modules.Settings.Views
{
    [ViewSortHint("50")]
    public partial class SettingsModuleNavigationButton : UserControl
    {
        public SettingsModuleNavigationButton(SettingsModuleNavigationButtonViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
