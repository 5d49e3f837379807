/*
 * Code-behind that builds this WPF user control from its XAML markup.
 */
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
    public partial class TopologyToolbarTop : UserControl
    {
        public TopologyToolbarTop() { InitializeComponent(); }
    }
}
