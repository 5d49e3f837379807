/*
 * Code-behind for a file list bound to a FileListViewModel: a left double-click on a row asks the
 * view model to refresh the comparison, dropped files are passed to it as paths for loading, and
 * the Delete key is swallowed before the list sees it.
 */
using System.Windows.Input;

namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
    using System.Windows;

    using Dorroro.Gui.Common.WpfControls.ViewModels;

    /// <summary>
    /// Interaction logic for ComparisonFileList.xaml
    /// </summary>
    public partial class ComparisonFileList
    {
        public ComparisonFileList()
        {
            this.InitializeComponent();
        }

        private void FileListRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var viewModel = this.DataContext as FileListViewModel;
                viewModel?.RefreshComparison();
            }
        }

        private void UIElement_OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var viewModel = (FileListViewModel)this.DataContext;
                var dataSource = (string[])e.Data.GetData(DataFormats.FileDrop);
                viewModel.LoadFiles(dataSource);
            }
        }

        private void FileList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Marking the preview event handled stops Delete from reaching the list's own key
                // handling.
                e.Handled = true;
            }
        }
    }
}
