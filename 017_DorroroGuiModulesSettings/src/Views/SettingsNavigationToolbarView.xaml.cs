/*
 * Code-behind for the settings navigation toolbar: the toolbar view model injected by the
 * container becomes its DataContext after the XAML is loaded.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsNavigationToolbarView.xaml
    /// </summary>
    public partial class SettingsNavigationToolbarView : UserControl
    {
        public SettingsNavigationToolbarView(SettingsToolbarViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
