/*
 * Code-behind for the left toolbar. It builds the XAML and then sets the injected view model as
 * DataContext, so the bindings resolve against it.
 */
using System.Windows.Controls;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    public partial class IoCheckLeftToolbar : UserControl
    {
        public IoCheckLeftToolbar(IoCheckLeftToolbarViewModel topologyToolbarViewModel)
        {
            this.InitializeComponent();
            this.DataContext = topologyToolbarViewModel;
        }
    }
}
