/*
 * Workspace view that copies its grid's size into the view model's layout, so layout values follow
 * the visible area.
 */
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views
{
    public partial class ConfigurationWorkspace : UserControl
    {
        private ConfigurationWorkspaceViewModel viewModel;

        public ConfigurationWorkspace(ConfigurationWorkspaceViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The data context is set before InitializeComponent, so markup bindings find the view
            // model as soon as they are created.
            DataContext = viewModel;

            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (viewModel != null)
            {
                // For example, resizing the grid to 800 by 600 sets MainGridWidth to 800 and
                // MainGridHeight to 600.
                viewModel.Layout.MainGridWidth = e.NewSize.Width;
                viewModel.Layout.MainGridHeight = e.NewSize.Height;
            }
        }
    }
}
