/*
 * Hosts the connection indicator markup. Its view model comes from the container and becomes the
 * data context. The module registers this view under the name ConfigurationConnectionIndicator.
 */
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationConnectionIndicatorView.xaml
    /// </summary>
    public partial class ConfigurationConnectionIndicatorView : UserControl
    {
        public ConfigurationConnectionIndicatorView(ConfigurationConnectionIndicatorViewModel viewModel)
        {
            this.InitializeComponent();
            DataContext = viewModel;
        }
    }
}
