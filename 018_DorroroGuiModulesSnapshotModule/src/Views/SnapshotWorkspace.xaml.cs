using System.Windows;
using System.Windows.Controls;
using Dorroro.Gui.Modules.SnapshotModule.ViewModels;

namespace Dorroro.Gui.Modules.SnapshotModule.Views
{
    /// <summary>
    /// The offline workspace that the topology and configuration workspaces send the user to when
    /// no network adapter is set: the snapshot files, the snapshot's topology (SnapshotRegion), its
    /// device list and the selected device's details.
    /// </summary>
    public partial class SnapshotWorkspace : UserControl
    {
        private readonly SnapshotWorkspaceViewModel viewModel;

        public SnapshotWorkspace(SnapshotWorkspaceViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.viewModel = viewModel;
            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.viewModel.Layout.MainGridWidth = e.NewSize.Width;
            this.viewModel.Layout.MainGridHeight = e.NewSize.Height;
        }
    }
}
