/*
 * Code-behind for a user control that only loads its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.SnapshotModule.Views
{
    /// <summary>
    /// Interaction logic for SnapshotConnectionIndicatorView.xaml
    /// </summary>
    public partial class SnapshotConnectionIndicatorView : UserControl
    {
        public SnapshotConnectionIndicatorView()
        {
            InitializeComponent();
        }
    }
}
