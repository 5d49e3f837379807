/*
 * A WPF user control with no behavior of its own beyond loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    /// <summary>
    /// Interaction logic for IdleView.xaml
    /// </summary>
    public partial class IdleView : UserControl
    {

        public IdleView()
        {
            // Loads the markup and creates its elements, so any code added here must come after
            // this call.
            InitializeComponent();
        }
    }
}
