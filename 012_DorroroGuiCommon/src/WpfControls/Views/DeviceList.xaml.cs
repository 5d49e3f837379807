/*
 * Code-behind for the device list grid and its nested interface detail grids, where cell edits and
 * key and mouse events are turned into DeviceListViewModel commands. A row double-click sets
 * isRowEdited, and the grid-level double-click handler then commits and cancels the edit; on the
 * outer grid it also calls ConfigureDevice. A committed cell edit, or Return in an interface grid,
 * goes through ApplyChanges, which picks a command from the edited column's SortMemberPath. Edits
 * are refused before they start for devices with several interfaces, and for DCP-locked columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Domain;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Velteza.UI.Common.Controls.EnhancedDataGridV2;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for DeviceList.xaml
    /// </summary>
    public partial class DeviceList
    {
        /// <summary>
        /// Set by the row double-click handlers and read by the grid double-click handlers. This
        /// expects the row handler to run before the grid handler for the same click. It is cleared
        /// only by the outer grid's double-click and by Return in an interface grid.
        /// </summary>
        private bool isRowEdited;

        public DeviceList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any pending edit is cancelled when the selection changes. IsScrollUnlocked works as a
        /// one-shot flag: it allows a single scroll to the newly selected item and is then switched
        /// off again.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedDataGrid = sender as DataGrid;
            if(selectedDataGrid!=null && selectedDataGrid.SelectedItem!=null)
            {
                selectedDataGrid.CancelEdit();
                var data = DataContext as DeviceListViewModel;
                if (data.IsScrollUnlocked)
                {
                    data.IsScrollUnlocked = false;
                    ScrollHelper.ScrollDataGridToItem(selectedDataGrid, selectedDataGrid.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Reacts only when the event came from a nested RowDetailsDataGrid, found through
        /// OriginalSource. A NullReferenceException from its layout pass is ignored.
        /// </summary>
        private void Interfaces_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sourceDataGrid = e.OriginalSource as RowDetailsDataGrid;
            if(sourceDataGrid != null)
            {
                sourceDataGrid.CancelEdit();
                try
                {
                    sourceDataGrid.UpdateLayout();
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        private void DataGridRow_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            isRowEdited = true;
        }

        private void InterfaceRow_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            isRowEdited = true;
        }

        private void InterfaceDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (isRowEdited)
            {
                dataGrid.CommitEdit();
                dataGrid.CancelEdit();
            }
        }

        /// <summary>
        /// Commits and then cancels, so the grid leaves edit mode before ConfigureDevice runs. The
        /// flag is reset even if no edit took place.
        /// </summary>
        private void DataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (isRowEdited && dataGrid != null)
            {
                var vm = DataContext as DeviceListViewModel;
                dataGrid.CommitEdit();
                dataGrid.CancelEdit();
                vm.ConfigureDevice();
                
            }

            isRowEdited = false;
        }

        /// <summary>
        /// A commit sends the column to ApplyChanges, and a cancel discards the view model's
        /// pending changes. Any other edit action does nothing.
        /// </summary>
        private void DisabledEnterDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var vm = DataContext as DeviceListViewModel;
            if (vm != null)
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    ApplyChanges(e.Column, vm);

                }

                if (e.EditAction == DataGridEditAction.Cancel)
                {
                    vm.DiscardChangesCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Columns that cannot be edited when the selected device is not DCP-editable. It holds
        /// DeviceName but not NameOfStation, so the latter stays editable.
        /// </summary>
        private static readonly List<string> forbiddenDcpSortMemberPaths = new List<string>
        {
            "DeviceName",
            "IPAddress","IpAddress","NetworkMask","GatewayIP","GatewayIp"
        };

        /// <summary>
        /// The device configuration is copied first, and then one command runs based on the column.
        /// For example, SortMemberPath "GatewayIp" matches the address list and runs
        /// SetDeviceIpAddressCommand. Function and Location set IM1, InstallationDate sets IM2 and
        /// Descriptor sets IM3. Each IM case needs a selected device whose IMRecord reports
        /// IsIm1Supported.
        /// </summary>
        private static void ApplyChanges(DataGridColumn column, DeviceListViewModel vm)
        {
            vm.CopyDeviceConfiguration();
            if (column.SortMemberPath == "DeviceName" || column.SortMemberPath == "NameOfStation")
            {
                vm.SetDeviceNameCommand.Execute(null);
            }

            if (new List<string> { "IPAddress", "IpAddress", "NetworkMask", "GatewayIP", "GatewayIp" }.Any(p => p.Equals(column.SortMemberPath)))
            {
                vm.SetDeviceIpAddressCommand.Execute(null);
            }

            if (column.SortMemberPath == "IMRecord.Function" && vm.SelectedDevice != null && vm.SelectedDevice.IMRecord.IsIm1Supported)
            {
                vm.ImRecords.SetIm1RecordCommand.Execute(null);
            }

            if (column.SortMemberPath == "IMRecord.Location" && vm.SelectedDevice != null && vm.SelectedDevice.IMRecord.IsIm1Supported)
            {
                vm.ImRecords.SetIm1RecordCommand.Execute(null);
            }

            if (column.SortMemberPath == "IMRecord.InstallationDate" && vm.SelectedDevice != null && vm.SelectedDevice.IMRecord.IsIm1Supported)
            {
                vm.ImRecords.SetIm2RecordCommand.Execute(null);
            }

            if (column.SortMemberPath == "IMRecord.Descriptor" && vm.SelectedDevice != null && vm.SelectedDevice.IMRecord.IsIm1Supported)
            {
                vm.ImRecords.SetIm3RecordCommand.Execute(null);
            }
        }

        /// <summary>
        /// Selects the whole text when a box gains focus, so typing replaces the old value.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Cancels the edit before it starts for any device with more than one interface, whatever
        /// the column. It also cancels it for a listed DCP column when the device is not
        /// DCP-editable.
        /// </summary>
        private void DataGrid_OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                var selectedDevice = dataGrid.SelectedItem as Device;
                if (selectedDevice != null)
                {
                    if ( selectedDevice.Interfaces.Count > 1 || (!selectedDevice.IsDcpEditable && forbiddenDcpSortMemberPaths.Contains(e.Column.SortMemberPath)))
                    {
                        dataGrid.CancelEdit();
                    }
                }
            }
        }

        /// <summary>
        /// On Return, ApplyChanges runs for the current cell's column before the row and cell are
        /// committed. The cell edit is then cancelled to leave edit mode, and the double-click flag
        /// is cleared.
        /// </summary>
        private void InterfaceDetailDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var dataGrid = sender as DataGrid;

                if (dataGrid != null)
                {
                    var vm = DataContext as DeviceListViewModel;

                    ApplyChanges(dataGrid.CurrentCell.Column, vm);

                    dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                    
                    dataGrid.CancelEdit(DataGridEditingUnit.Cell);
                }

                isRowEdited = false;
            }
            
        }
        
    }
}
