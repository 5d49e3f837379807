/*
 * Code-behind for the device list. It binds the list to the injected view model and runs the view
 * model's load command on a double-click. When the selection is cleared it restores the last
 * selected item, or the first item if none was selected yet. It also passes the grid's size on to
 * the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    /// <summary>
    /// Interaction logic for DeviceSelectionList.xaml
    /// </summary>
    public partial class DeviceSelectionList : UserControl
    {
        /// <summary>
        /// Holds the last non-null selection so that a cleared selection can be put back.
        /// </summary>
        object selectedItem;

        /// <summary>
        /// The size handler uses this field, while the click handler reads DataContext.
        /// </summary>
        private DeviceSelectionListViewModel deviceSelectionListViewModel;

        public DeviceSelectionList(DeviceSelectionListViewModel deviceSelectionListViewModel)
        {
            this.deviceSelectionListViewModel = deviceSelectionListViewModel;
            this.InitializeComponent();
            this.DataContext = deviceSelectionListViewModel;
        }

        private void Device_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click count of 2 or more, for example a double-click, loads the device. A single
            // click only selects it.
            if (e.ClickCount > 1)
            {
                DeviceSelectionListViewModel viewModel = this.DataContext as DeviceSelectionListViewModel;

                if (viewModel != null)
                {
                    viewModel.LoadIOCheckCommand.Execute(null);
                }
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView oView = sender as ListView;

            if (oView.SelectedItem == null)
            {
                if (selectedItem == null)
                {
                    // no item has been selected earlier
                    oView.SelectedIndex = 0;
                }

                oView.SelectedItem = selectedItem;
                e.Handled = true;
            }

            // Runs on every call, so selectedItem always tracks the latest selection.
            selectedItem = oView.SelectedItem;
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (deviceSelectionListViewModel != null)
            {
                // Each resize sends the new width and height to the view model.
                deviceSelectionListViewModel.MainGridWidth = e.NewSize.Width;
                deviceSelectionListViewModel.MainGridHeight = e.NewSize.Height;
            }
        }
    }
}
