using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Dorroro.IoCheckerControls.ViewModels;
using Dorroro.IoCheckerControls.ViewModels.Parameters;
using Velteza.UI.Common.Extensions;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// Interaction logic for ParameterControl.xaml
    /// </summary>
    public partial class ParameterControl : UserControl
    {
        /// <summary>
        /// Element pressed by the previous left mouse-down in the channel grid, compared with the
        /// next press.
        /// </summary>
        private FrameworkElement oldOriginalSource;
        private ParameterControlViewModel parameterControlViewModel;

        /// <summary>
        /// The view model becomes the DataContext for the XAML bindings and is also kept in a field
        /// for the event handlers.
        /// </summary>
        public ParameterControl(ParameterControlViewModel parameterControlViewModel)
        {
            this.InitializeComponent();
            this.DataContext = parameterControlViewModel;
            this.parameterControlViewModel = parameterControlViewModel;
        }

        /// <summary>
        /// Shows the hovered cell inside CustomPopup; MouseLeave clears it, so the popup has
        /// content only while the pointer is over a cell.
        /// </summary>
        private void DataGridCell_MouseEnter(object sender, MouseEventArgs e)
        {
            var cell = sender as DataGridCell;
            if (cell != null)
            {
                this.CustomPopup.Content = cell;
            }
        }

        private void DataGridCell_MouseLeave(object sender, MouseEventArgs e)
        {
            this.CustomPopup.Content = null;
        }

        private void Timeline_OnCompleted(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Replaces generated columns by property type; columns of any other type keep the grid's
        /// default column.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Group column: it is styled as the first column, made frozen, and its width is bound
            // to ParameterHeaderWidth. Group columns generated in every grid of this control bind
            // to the same property.
            if (e.PropertyType == typeof(ParameterGroupViewModel))
            {
                var dataGridCellStyle = this.TryFindResource("FirstColumnCellStyle") as Style;
                var valueTemplate = this.TryFindResource("ParameterGroupCellValueTemplate") as DataTemplate;
                var headerStyle = this.TryFindResource("FirstLightDataGridColumn") as Style;

                // Khi drag column thì update width
                var proxyElement =
                    this.TryFindResource("ColumnProxyElement") as FrameworkElement;

                // The proxy resource supplies the view model through its DataContext. TwoWay with
                // PropertyChanged writes a user's column drag back to the view model at once.
                var binding = new Binding
                {
                    Path =
                        new PropertyPath("DataContext.ParameterHeaderWidth"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = proxyElement
                };

                var newColumn = new DataGridTemplateColumn
                {
                    CellStyle = dataGridCellStyle,
                    CellTemplate = valueTemplate,
                    HeaderStyle = headerStyle,
                    Header = e.Column.Header,
                };
                BindingOperations.SetBinding(newColumn, DataGridColumn.WidthProperty, binding);

                e.Column = newColumn;

                var dataGrid = sender as DataGrid;

                if (dataGrid != null)
                {
                    // Keeps the group column in place while the other columns scroll horizontally.
                    dataGrid.FrozenColumnCount = 1;
                }

            }

            // Value columns bind their width to ChannelParameterValueWidth, which the gripper
            // handlers below also set.
            if (e.PropertyType == typeof(ParameterViewModel))
            {
                var proxyElement =
                    this.TryFindResource("ColumnProxyElement") as FrameworkElement;

                var binding = new Binding
                {
                    Path =
                        new PropertyPath("DataContext.ChannelParameterValueWidth"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = proxyElement
                };

                var valueTemplate = this.TryFindResource("ParameterCellValueTemplate") as DataTemplate;
                var cellStyle = this.TryFindResource("SelectableCellStyle") as Style;
                var headerStyle = this.TryFindResource("ParameterCellDataGridColumnHeaderStyle") as Style;
                var newColumn = new DataGridTemplateColumn
                {
                    CellStyle = cellStyle,
                    CellTemplate = valueTemplate,
                    Header = e.Column.Header,
                    HeaderStyle = headerStyle

                };
                
                BindingOperations.SetBinding(newColumn, DataGridColumn.WidthProperty, binding);
                
                // When rows come from a DataTable, the descriptor type name contains
                // DataColumnPropertyDescriptor. Its non-public Column property is read by
                // reflection to reach the DataColumn. The Binding stored in that column's "Header"
                // extended property then replaces the static header text.
                var dataColumnPropertyDescriptor =
                    e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;

                if (dataColumnPropertyDescriptor.GetType().ToString().Contains("DataColumnPropertyDescriptor"))
                {
                    var columnProperty = dataColumnPropertyDescriptor.GetType()
                        .GetProperty("Column", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var dataColumn = columnProperty.GetValue(dataColumnPropertyDescriptor);
                    var headerBinding = (dataColumn as System.Data.DataColumn).ExtendedProperties["Header"] as System.Windows.Data.Binding;

                    BindingOperations.SetBinding(newColumn, DataGridColumn.HeaderProperty, headerBinding);
                }

                e.Column = newColumn;
            }
        }

        private void MainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Height reserved for the floating scrollbar at the bottom of the visible area.
            var bottomBarHeight = 18;
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer == null)
            {
                return;
            }

            var viewportHeight = scrollViewer.ViewportHeight;
            var contentVerticalOffset = scrollViewer.ContentVerticalOffset;

            var currentDataGrid = this.FindCurrentDataGrid();

            if (currentDataGrid != null)
            {
                var contentHeight = this.ContentSizeElement.ActualHeight;

                // The bar's top margin is the bottom of the visible content minus the bar height.
                // Example: offset 500, viewport 400, content 2000 gives min(900, 2000) - 18 = 882.
                // With content 700 it gives 682.
                var bottomY =
                    System.Math.Min(contentVerticalOffset + viewportHeight
                        , contentHeight) - bottomBarHeight;

                this.HorizontalFloatingScrollViewer.Margin = new Thickness(0, bottomY,
                    0,
                    0);

                // The placeholder takes the grid's extent width so the floating bar's scroll range
                // matches the grid's. The bar is then moved to the grid's current horizontal
                // offset.
                var currentDataGridScrollViewer = GetDataGridScrollViewer(currentDataGrid);
                    
                this.WidthPlaceholder.Width = currentDataGridScrollViewer.ExtentWidth;
                this.HorizontalFloatingScrollViewer.Tag = currentDataGrid.NonFrozenColumnsViewportHorizontalOffset; 
                this.HorizontalFloatingScrollViewer.Width = currentDataGridScrollViewer.ActualWidth; 
                this.HorizontalFloatingScrollViewer.ScrollToHorizontalOffset(
                    currentDataGridScrollViewer.ContentHorizontalOffset);
            }
            else
            {
                // With no grid at the viewport bottom, the placeholder collapses and the bar
                // returns to the top.
                this.WidthPlaceholder.Width = 0;
                this.HorizontalFloatingScrollViewer.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Reverse direction: scrolling the floating bar scrolls the grid currently at the viewport
        /// bottom.
        /// </summary>
        private void HorizontalFloatingScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var currentDataGrid = this.FindCurrentDataGrid();
            if (currentDataGrid != null)
            {
                var currentDataGridScrollViewer = GetDataGridScrollViewer(currentDataGrid);
                var floatingScrollViewer = sender as ScrollViewer;
                currentDataGridScrollViewer.ScrollToHorizontalOffset(floatingScrollViewer.HorizontalOffset);
            }
        }

        /// <summary>
        /// Returns the ScrollViewer found under the grid. If another ScrollViewer is found inside
        /// that one, the inner one is returned instead.
        /// </summary>
        private static ScrollViewer GetDataGridScrollViewer(DataGrid currentDataGrid)
        {
            ScrollViewer result = currentDataGrid.FindVisualChild<ScrollViewer>();

            if (result != null)
            {
                ScrollViewer container = result.FindVisualChild<ScrollViewer>();

                if (container != null)
                {
                    result = container;
                }
            }

            return result;
        }

        /// <summary>
        /// Picks the grid that spans the bottom edge of MainScrollViewer's viewport. TranslatePoint
        /// gives minus the grid's top within the content. Example: a grid at y 300 with height 500
        /// yields topY 340 and bottomY 800, so it is chosen when offset plus viewport lies between
        /// 340 and 800. When several grids match, the last one enumerated wins; when none match,
        /// the result is null.
        /// </summary>
        public DataGrid FindCurrentDataGrid()
        {
            var viewportHeight = this.MainScrollViewer.ViewportHeight;
            var contentVerticalOffset = this.MainScrollViewer.ContentVerticalOffset;
            var currentDataGridOffsetHeight = 40; // Height of the title of the DataGrid. It will still show the title when scrolling.
            DataGrid currentDataGrid = null;
            foreach (var dataGrid in this.ContentSizeElement.FindVisualChildren<DataGrid>())
            {
                if (dataGrid != null)
                {
                    DataGrid grid = dataGrid as DataGrid;
                    var currentDataGridOffset =
                        this.ContentSizeElement.TranslatePoint(new Point(0, 0), grid);
                    var bottomY = grid.ActualHeight - currentDataGridOffset.Y;
                    var topY = currentDataGridOffsetHeight - currentDataGridOffset.Y;

                    var horizontalScrollPosition = contentVerticalOffset + viewportHeight;

                    if (topY <= horizontalScrollPosition && bottomY >= horizontalScrollPosition)
                    {
                        currentDataGrid = grid;
                    }
                }
            }

            return currentDataGrid;
        }

        /// <summary>
        /// When a loaded element is wider than 300, its cell's column is narrowed to 300. Narrower
        /// elements leave the width unchanged.
        /// </summary>
        private void LimitedElement_Loaded(object sender, RoutedEventArgs e)
        {
            var clickedElement = sender as FrameworkElement;

            const double MAX_COLUMN_WIDTH = 300;

            if (clickedElement.ActualWidth > MAX_COLUMN_WIDTH)
            {
                var headCell = clickedElement.FindVisualParent<DataGridCell>();
                if (headCell != null)
                {
                    headCell.Column.Width = MAX_COLUMN_WIDTH;
                }
            }

        }

        /// <summary>
        /// Any newly selected cell clears SelectedParameter, and the first added cell is passed to
        /// ClearParameterSelection.
        /// </summary>
        private void ChannelDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (e.AddedCells.Count > 0)
            {
                (this.DataContext as ParameterControlViewModel).SelectedParameter = null;
                parameterControlViewModel.ClearParameterSelection(e.AddedCells[0]);
            }
        }

        /// <summary>
        /// Ignored while a gripper resize is in progress. A left press clears the parameter
        /// selection first, and a right press selects with the right-click rule. Marking the event
        /// handled stops the grid's own header mouse handling.
        /// </summary>
        private void DataGridColumnHeader_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!resizeThumbClicked)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    parameterControlViewModel.ClearParameterSelection(null);
                }

                SelectWholeColumn(sender, e.RightButton == MouseButtonState.Pressed);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Dragging with the left button across headers adds each column to the selection without
        /// clearing it.
        /// </summary>
        private void DataGridColumnHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (!resizeThumbClicked && e.LeftButton == MouseButtonState.Pressed)
            {
                SelectWholeColumn(sender, false);
            }
        }

        /// <summary>
        /// Walks up from the pressed element to its header and grid, then adds that column's cell
        /// from every row. Rows with no generated container are skipped. On right click, the
        /// selection is cleared only while the column has no selected cell yet. Once the first cell
        /// is added, later rows no longer clear it.
        /// </summary>
        private void SelectWholeColumn(object sender, bool isRightClick)
        {
            var clickedElement = sender as FrameworkElement;
            if (clickedElement is null)
            {
                return;
            }

            var columnHeader = clickedElement.FindVisualParent<DataGridColumnHeader>();
            if (columnHeader is null)
            {
                return;
            }

            var dataGrid = columnHeader.FindVisualParent<DataGrid>();
            if (dataGrid is null)
            {
                return;
            }

            for (var i = 0; i < dataGrid.Items.Count; i++)
            {
                var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null)
                {
                    continue;
                }

                // GetCell may scroll the grid to realise the cell; a null cell still produces a
                // DataGridCellInfo.
                var cell = new DataGridCellInfo(GetCell(dataGrid, row, dataGrid.Columns.IndexOf(columnHeader.Column)));

                if (isRightClick && !dataGrid.SelectedCells.Any(p => p.Column == cell.Column))
                {
                    parameterControlViewModel.ClearParameterSelection(null);
                }

                if (!dataGrid.SelectedCells.Contains(cell))
                {
                    dataGrid.SelectedCells.Add(cell);
                }
            }
        }

        /// <summary>
        /// Looks up the cell container through the row's DataGridCellsPresenter. If the column is
        /// not realised, it scrolls the row and column into view and tries once more. The result
        /// can still be null, and it is null when the row or presenter is missing.
        /// </summary>
        public DataGridCell GetCell(DataGrid grid, DataGridRow row, int columnIndex = 0)
        {
            if (row == null)
            {
                return null;
            }
            var presenter = row.FindVisualChild<DataGridCellsPresenter>();

            if (presenter == null)
            {
                return null;
            }

            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            if (cell != null)
            {
                return cell;
            }

            grid.ScrollIntoView(row, grid.Columns[columnIndex]);
            cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            return cell;
        }

        private void ChannelDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = e.Source;
            var newOriginalElement = e.OriginalSource as FrameworkElement;
            // A second press on an element with the same DataContext as the previous press gives
            // the grid keyboard focus.
            if (newOriginalElement != null
                && oldOriginalSource != null
                && oldOriginalSource.DataContext == newOriginalElement.DataContext)
            {
                (sender as DataGrid).Focus();
            }
            oldOriginalSource = newOriginalElement;
        }

        /// <summary>
        /// Set between gripper mouse-down and mouse-up. While set, the header press and move
        /// handlers do not select columns.
        /// </summary>
        private bool resizeThumbClicked = false;
        private double startWidthSize = 0;
        private Point resizeStartPosition;

        /// <summary>
        /// Records the starting width and pointer position, both later used by
        /// UpdateChannelColumnWidth.
        /// </summary>
        private void HeaderGripper_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            resizeThumbClicked = true;
            startWidthSize = this.parameterControlViewModel.ChannelParameterValueWidth.Value;
            resizeStartPosition = Mouse.GetPosition(this);
        }

        private void HeaderGripper_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            resizeThumbClicked = false;
            UpdateChannelColumnWidth();
        }

        /// <summary>
        /// New width is the start width plus half the horizontal pointer movement, floored at 50
        /// px. Example: start 120 and 60 px right gives 150; 200 px left gives 20, raised to 50.
        /// </summary>
        private void UpdateChannelColumnWidth()
        {
            var newWidth = Mouse.GetPosition(this) - resizeStartPosition;
            newWidth = newWidth / 2;
            var channelColumnWidth = Math.Max(newWidth.X + startWidthSize, 50);
            this.parameterControlViewModel.ChannelParameterValueWidth =
                new DataGridLength(channelColumnWidth, DataGridLengthUnitType.Pixel);
        }

        /// <summary>
        /// Applies the width continuously while the gripper is held, not only on release.
        /// </summary>
        private void HeaderGripper_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (resizeThumbClicked)
            {
                UpdateChannelColumnWidth();
            }
        }
    }
}
