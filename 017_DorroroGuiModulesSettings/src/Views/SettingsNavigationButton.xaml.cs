/*
 * Code-behind for a settings navigation button that receives its view model from the container and
 * uses it as DataContext once the XAML is loaded.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsNavigationButton.xaml
    /// </summary>
    public partial class SettingsNavigationButton : UserControl
    {
        public SettingsNavigationButton(SettingsNavigationButtonViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
