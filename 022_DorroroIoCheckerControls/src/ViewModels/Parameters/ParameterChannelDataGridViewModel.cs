/*
 * Shows groups of per-channel parameters as one or more DataTables for WPF data grids, and copies
 * and pastes parameter values between selected cells. Parameters holds one ParameterGroupViewModel
 * per row. CreateDataView splits the channels of the largest group into tables of
 * NumberOfColumnsInTable columns, and GetParameterFromCell maps a grid cell back to the
 * ParameterViewModel stored in its row. CopyCells snapshots selected values with their row group
 * and display column, and PasteCells writes them into the current selection, repeating the copied
 * block across a wider selection. Both commands depend on AllowChanges and on the selection
 * containing changeable parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Windows.Data;
using System.Windows.Media;
using Velteza.UI.Common.Commands;
using Velteza.Common.Base;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    public class ParameterChannelDataGridViewModel : BasicViewModel, IParameterDataGridViewModel
    {
        private string name;
        private string channelName;
        private bool isExpanded;
        private IList<DataGridCellInfo> selectedCells = new List<DataGridCellInfo>() { };
        private IList<ParameterCopiedValue> copiedCells = new List<ParameterCopiedValue>();
        /// <summary>
        /// Registered with WPF for Parameters and for each view collection built in CreateDataView.
        /// CreateDataView holds it while reading Parameters, so the collection cannot change
        /// mid-build.
        /// </summary>
        private readonly object parametersLock = new object();
        /// <summary>
        /// Serializes whole builds of the data views and is taken before parametersLock.
        /// </summary>
        private readonly object createLock = new object();

        /// <summary>
        /// Checked by CanCopyCells and CanPasteCells. The constructor replaces this default with
        /// the caller's delegate.
        /// </summary>
        public Func<bool> AllowChanges = () => true;

        public ParameterChannelDataGridViewModel(Func<bool> allowChanges, int numberOfColumnsInTable = 4)
        {
            this.Parameters = new ObservableCollection<ParameterGroupViewModel>();
            BindingOperations.EnableCollectionSynchronization(this.Parameters, this.parametersLock);
            this.NumberOfColumnsInTable = numberOfColumnsInTable;
            AllowChanges = allowChanges;
        }

        #region Properties

        public int NumberOfColumnsInTable { get; set; }

        public ICommand CopyCellsCommand
        {
            get { return new RelayCommand(this.CopyCells, this.CanCopyCells); }
        }

        public ICommand PasteCellsCommand
        {
            get { return new RelayCommand(this.PasteCells, this.CanPasteCells); }
        }

        public string Name
        {
            get { return this.name;  }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        public string ChannelName
        {
            get { return channelName; }
            set
            {
                channelName = value;
                OnPropertyChanged("ChannelName");
            }
        }

        public ObservableCollection<ParameterGroupViewModel> Parameters { get; }

        /// <summary>
        /// Assigning a different list empties the previous list in place before replacing it, so
        /// any holder of the old list sees it cleared.
        /// </summary>
        public IList<DataGridCellInfo> SelectedCells
        {
            get { return this.selectedCells; }
            set
            {
                if (this.selectedCells != value &&
                    this.selectedCells != null)
                {
                    this.selectedCells.Clear();
                }

                this.selectedCells = value;

                OnPropertyChanged("SelectedCells");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilt from Parameters on every read, so each read returns new DataTables rather than
        /// updating earlier ones.
        /// </summary>
        public ObservableCollection<DataView> DataViews
        {
            get
            {
                return this.CreateDataView();
            }
        }

        public int TotalParameters
        {
            get { return this.Parameters.Sum(x => x.Parameters.Count); }
        }

        #endregion

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        public void Clear()
        {
            foreach (ParameterGroupViewModel parameter in Parameters)
            {
                parameter.Clear();
            }
            this.Parameters.Clear();
        }

        #region CopyPaste Methods

        /// <summary>
        /// The Any predicate ignores its element and tests only the given cell. With a non-empty
        /// selection, the whole selection is removed when the cell is null or maps to no parameter
        /// in any group; otherwise the selection is kept. Removal iterates over a copy because the
        /// list changes during the loop.
        /// </summary>
        public void ClearSelection(DataGridCellInfo? dataGridCellInfo)
        {
            if(dataGridCellInfo == null || !this.SelectedCells.Any(p => this.GetParameterFromCell(dataGridCellInfo.Value) != null && this.Parameters.Any(s => s.Parameters.Any(d => d == this.GetParameterFromCell(dataGridCellInfo.Value)))))
            {
                foreach(var cell in this.SelectedCells.ToList())
                {
                    this.SelectedCells.Remove(cell);
                }
            }
        }

        /// <summary>
        /// Cells are recorded in display-column order, and PasteCells relies on this when it takes
        /// the first and last copied column as the block's bounds. Cells without a parameter, such
        /// as the group column, are skipped.
        /// </summary>
        private void CopyCells(object parameter)
        {
            copiedCells = new List<ParameterCopiedValue>();

            foreach (var selectedCell in SelectedCells.OrderBy(p => p.Column.DisplayIndex).ToList())
            {
                if (GetParameterFromCell(selectedCell) != null)
                {
                    var cell = GetParameterFromCell(selectedCell);
                    copiedCells.Add(new ParameterCopiedValue()
                    {
                        ParameterGroup =  cell.ParameterGroup,
                        ColumnIndex = selectedCell.Column.DisplayIndex,
                        Value = cell.Parameter.Value
                    });
                }
            }
        }

        private bool CanCopyCells(object parameter)
        {
            return AllowChanges.Invoke() && SelectedCells.Any() && SelectedCells.Any(p => GetParameterFromCell(p) != null && GetParameterFromCell(p).Parameter != null && GetParameterFromCell(p).Parameter.Changeable == true);
        }

        /// <summary>
        /// Example: copied columns 1–2 (count 2) pasted onto selected columns 3–7 (count 5) give
        /// indexDifference 2 and repeat 5/2 + 1 = 3. Pass one fills columns 3 and 4 from 1 and 2.
        /// Pass two, with difference 4, fills 5 and 6. Pass three, with difference 6, fills 7 from
        /// 1. A value lands only in a cell of the same row group as the copied cell.
        /// </summary>
        private void PasteCells(object parameter)
        {
            // CanPasteCells guarantees a non-empty selection and non-empty copiedCells. Without
            // them, First and Last below would throw.
            var sortedCells = this.selectedCells.OrderBy(p => p.Column.DisplayIndex).ToList();

            // columns index
            int selectedColumnIndex = sortedCells.First().Column.DisplayIndex;
            int selectedLastColumnIndex = sortedCells.Last().Column.DisplayIndex;
            int copiedColumnIndex = copiedCells.First().ColumnIndex;
            int copiedLastColumnIndex = copiedCells.Last().ColumnIndex;

            int indexDifference = selectedColumnIndex - copiedColumnIndex;

            // parameters
            int copiedCellsCount  = copiedLastColumnIndex - copiedColumnIndex + 1;
            int selectedCellsCount = selectedLastColumnIndex - selectedColumnIndex + 1;

            // Ceiling division: the number of copied blocks laid side by side needed to cover the
            // selection's column span.
            int repeat = (selectedCellsCount / copiedCellsCount) + (selectedCellsCount % copiedCellsCount > 0 ? 1 : 0);

            for (int copyCellsTime = 0; copyCellsTime < repeat; copyCellsTime++)
            {
                foreach (var selectedCell in sortedCells)
                {
                    var selectedParameter = GetParameterFromCell(selectedCell);
                    if (selectedParameter != null)
                    {
                        var copiedParameter = copiedCells
                            .FirstOrDefault(p => p.ParameterGroup == selectedParameter.ParameterGroup &&
                                p.ColumnIndex == selectedCell.Column.DisplayIndex - indexDifference);
                        if (copiedParameter != null)
                        {
                            selectedParameter.Parameter.Value = copiedParameter.Value;
                        }
                    }
                }
                indexDifference = indexDifference + copiedCellsCount;
            }
        }

        private bool CanPasteCells(object parameter)
        {
            return AllowChanges.Invoke() && copiedCells.Any() && SelectedCells.Any(p => GetParameterFromCell(p) != null && GetParameterFromCell(p).Parameter != null && GetParameterFromCell(p).Parameter.Changeable == true);
        }

        /// <summary>
        /// The column's position in the collection of the grid that holds the element, which is its
        /// table index; the display position changes when the user reorders columns. Gives -1
        /// outside a grid.
        /// </summary>
        internal static int GetColumnIndex(DependencyObject element, DataGridColumn column)
        {
            DependencyObject parent = element;
            while (parent != null && !(parent is DataGrid))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return (parent as DataGrid)?.Columns.IndexOf(column) ?? -1;
        }

        /// <summary>
        /// Returns null in several cases: the cell has no realized content, its content is not
        /// bound to a DataRowView, the column's table index falls outside the row, or the value is
        /// DBNull or not a ParameterViewModel (for example column 0, which holds the group).
        /// </summary>
        private ParameterViewModel GetParameterFromCell(DataGridCellInfo selectedCell)
        {
            var cellContent = selectedCell.Column.GetCellContent(selectedCell.Item);
            var rowView = cellContent?.DataContext as DataRowView;
            if (rowView == null)
            {
                return null;
            }

            var rowData = rowView.Row.ItemArray;

            // Uses the table index rather than DisplayIndex. ItemArray follows the DataTable's
            // column order, while DisplayIndex changes when the user reorders columns.
            var columnIndex = GetColumnIndex(cellContent, selectedCell.Column);
            if(columnIndex < 0 || columnIndex >= rowData.Count())
            {
                return null;
            }

            var cellData = rowData[columnIndex];

            ParameterViewModel parameterViewModel = (cellData.GetType() == typeof(DBNull) ? null : cellData) as ParameterViewModel;
            if(parameterViewModel == null)
            {
                return null;
            }

            return (ParameterViewModel)cellData;
        }

        #endregion

        /// <summary>
        /// Example: with NumberOfColumnsInTable 4 and a largest group of 10 parameters, tableAmount
        /// is 3, covering parameters 0–3, 4–7 and 8–9. Each table has a blank-named first column
        /// holding the group, then one column per channel.
        /// </summary>
        private ObservableCollection<DataView> CreateDataView()
        {
            lock (this.createLock)
            lock (this.parametersLock)
            {
                // With no groups, FirstOrDefault never runs its predicate, so Max is not called on
                // an empty sequence and an empty collection is returned. Ties go to the first
                // group with the highest count.
                var maxParameterGroup = this.Parameters.FirstOrDefault(x => x.Parameters.Count == this.Parameters.Select(y => y.Parameters.Count).Max());
                if (maxParameterGroup == null)
                {
                    return new ObservableCollection<DataView>();
                }

                var tableAmount = maxParameterGroup.Parameters.Count / NumberOfColumnsInTable + ((maxParameterGroup.Parameters.Count % NumberOfColumnsInTable) > 0 ? 1 : 0);
                var dataViews = new ObservableCollection<DataView>();
                BindingOperations.EnableCollectionSynchronization(dataViews, this.parametersLock);

                for (int tableIndex = 0; tableIndex < tableAmount; tableIndex++)
                {
                    var startValue = tableIndex * NumberOfColumnsInTable;
                    var endValue = Math.Min(maxParameterGroup.Parameters.Count, startValue + NumberOfColumnsInTable);

                    var dataTable = new DataTable();
                    dataTable.Columns.Add(new DataColumn(" ", typeof(ParameterGroupViewModel)));
                    for (int i = startValue; i < endValue; i++)
                    {
                        var parameter = maxParameterGroup.Parameters[i];
                        // Column names come from channel descriptions and must differ within a
                        // table, since DataTable rejects duplicate column names. The caption keeps
                        // the channel index used below to match cells.
                        var column = new DataColumn(parameter.Channel.ChannelDescription, typeof(ParameterViewModel));
                        column.Caption = parameter.Channel.ChannelIndex;

                        var binding = new Binding()
                        {
                            Path = new PropertyPath("."),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                            Source = parameter
                        };
                        // The binding's path "." yields the parameter object itself, stored under
                        // the "Header" key.
                        column.ExtendedProperties.Add("Header", binding);
                        dataTable.Columns.Add(column);
                    }

                    for (int i = 0; i < this.Parameters.Count; i++)
                    {
                        var row = dataTable.NewRow();

                        var currentParameterGroup = this.Parameters[i];
                        row[0] = currentParameterGroup;

                        for (int p = 1; p <= endValue - startValue; p++)
                        {
                            var currentColumn = dataTable.Columns[p];
                            // Cells are matched by channel index text, not by position, so a group
                            // lacking a channel leaves that cell DBNull. Only the first parameter
                            // with that index is used.
                            var currentParameter = currentParameterGroup.Parameters.FirstOrDefault(x => x.Channel.ChannelIndex == currentColumn.Caption);
                            row[p] = currentParameter;
                        }

                        // A group with no parameter for any channel of this table gets no row in
                        // it.
                        if (row.ItemArray.Skip(1).All(x => x is DBNull))
                        {
                            continue;
                        }

                        dataTable.Rows.Add(row);
                    }

                    dataViews.Add(dataTable.DefaultView);
                }

                return dataViews;
            }
        }
    }
}
