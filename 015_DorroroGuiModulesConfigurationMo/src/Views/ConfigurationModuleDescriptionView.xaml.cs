/*
 * Description view bound to the navigation button's view model type, so its markup can use
 * IsChecked and ShowConfigurationModuleView. The sort hint "03" orders it among views sharing a
 * region.
 */
using Prism.Regions;
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views
{
    [ViewSortHintAttribute("03")]
    public partial class ConfigurationModuleDescriptionView : UserControl
    {
        public ConfigurationModuleDescriptionView(ConfigurationNavigationButtonViewModel configurationNavigationButtonViewModel)
        {
            InitializeComponent();

            this.DataContext = configurationNavigationButtonViewModel;
        }
    }
}
