/*
 * Configuration toolbar view, created by name when navigation targets it. The injected toolbar
 * view model becomes its data context for the markup's bindings.
 */
using Prism.Regions;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views
{
    public partial class ConfigurationToolbar : UserControl
    {
        public ConfigurationToolbar(ConfigurationToolbarViewModel topologyToolbarViewModel)
        {
            this.InitializeComponent();

            this.DataContext = topologyToolbarViewModel;
        }
    }
}
