/*
 * Code-behind for the IO check workspace, which the container resolves under the name
 * "IoCheckWorkspace". It only builds the XAML and sets the injected view model as DataContext, so
 * the workspace's behavior comes from that view model and the XAML.
 */
using System.Windows.Controls;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.IOCheckModule.Properties;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;
using Dorroro.IoCheckerControls.Views;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    public partial class IoCheckWorkspace : UserControl
    {
        public IoCheckWorkspace(IoCheckWorkspaceViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
