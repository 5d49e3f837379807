using System.Windows.Controls;

namespace Dorroro.Gui.Modules.SnapshotModule.Views
{
    /// <summary>
    /// The top toolbar of the snapshot workspace. It holds no buttons: no file of the program gives
    /// the offline workspace toolbar commands (snapshot files are added by dropping them on the
    /// file list); showing it takes the previous workspace's toolbar away.
    /// </summary>
    public partial class SnapshotToolbar : UserControl
    {
        public SnapshotToolbar()
        {
            InitializeComponent();
        }
    }
}
