/*
 * WPF user control whose constructor loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Dorroro.Gui.Common.Styles
{
    public partial class Tests : UserControl
    {
        public Tests()
        {
            // Builds the content declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
