/*
 * Code-behind for the file list, passing mouse and drag-drop events to the FileListViewModel in
 * DataContext. A left click loads a topology from the selected file, a double-click refreshes the
 * comparison, and dropped files are loaded by path.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Common.WpfControls.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for FileList.xaml
    /// </summary>
    public partial class FileList
    {
        public FileList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double-click also raises button-up events, so the topology is loaded on those clicks
        /// as well.
        /// </summary>
        private void FileListRow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var vm = DataContext as FileListViewModel;
                vm?.LoadTopologyFromFile();
            }
        }

        private void FileListRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var vm = DataContext as FileListViewModel;
                vm?.RefreshComparison();
            }
        }

        /// <summary>
        /// Sends the dropped file paths to the view model as an array.
        /// </summary>
        private void UIElement_OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var vm = (FileListViewModel) DataContext;
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                
                vm.LoadFiles(files);
            }

        }
    }
}
