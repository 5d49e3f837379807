/*
 * Code-behind for the GSDML manager toolbar: the view model injected by the container is set as
 * DataContext after the XAML has been loaded.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsGsdmlManagerToolbarView.xaml
    /// </summary>
    public partial class SettingsGsdmlManagerToolbarView : UserControl
    {
        public SettingsGsdmlManagerToolbarView(SettingsGsdmlManagerToolbarViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
