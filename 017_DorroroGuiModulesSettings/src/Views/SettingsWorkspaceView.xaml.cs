/*
 * Code-behind for the settings workspace view: the container injects its view model, which becomes
 * the DataContext once the XAML is loaded.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsWorkspaceView.xaml
    /// </summary>
    public partial class SettingsWorkspaceView : UserControl
    {
        public SettingsWorkspaceView(SettingsWorkspaceViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
