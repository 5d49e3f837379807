/*
 * Button view that the module places in the top toolbar region. Its injected view model becomes
 * the data context, and the sort hint "04" orders it after lower hints.
 */
using Prism.Regions;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views
{
    [ViewSortHint("04")]
    public partial class ConfigurationNavigationButton : UserControl
    {
        public ConfigurationNavigationButton(ConfigurationNavigationButtonViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
