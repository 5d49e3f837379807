/*
 * Code-behind for the empty search-box area; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for EmptySearchBoxAreaControl.xaml
    /// </summary>
    public partial class EmptySearchBoxAreaControl : UserControl
    {
        public EmptySearchBoxAreaControl()
        {
            InitializeComponent();
        }
    }
}
