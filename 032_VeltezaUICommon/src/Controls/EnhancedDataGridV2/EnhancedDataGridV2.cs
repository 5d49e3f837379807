using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velteza.UI.Common.DataGrid.State;
using Velteza.UI.Common.Interfaces;

namespace Velteza.UI.Common.Controls.EnhancedDataGridV2
{
    /// <summary>
    /// A data grid that, given a <see cref="DataGridId"/>, reports its columns (order, header, bound
    /// property and visibility) to the data grid manager when it is loaded and unloaded.
    /// </summary>
    public class EnhancedDataGridV2 : System.Windows.Controls.DataGrid
    {
        public static readonly DependencyProperty DataGridIdProperty =
            DependencyProperty.Register(nameof(DataGridId), typeof(string), typeof(EnhancedDataGridV2), new PropertyMetadata(null));

        public EnhancedDataGridV2()
        {
            Loaded += (s, e) => ReportState();
            Unloaded += (s, e) => ReportState();
        }

        /// <summary>
        /// The manager the grids report to; set by the manager when it is created.
        /// </summary>
        public static IDataGridManager DataGridManager { get; set; }

        public string DataGridId
        {
            get => (string)GetValue(DataGridIdProperty);
            set => SetValue(DataGridIdProperty, value);
        }

        private void ReportState()
        {
            if (DataGridManager == null || string.IsNullOrEmpty(DataGridId))
                return;

            var columns = Columns.OrderBy(c => c.DisplayIndex)
                                 .Select(c => new ColumnState(c.SortMemberPath, c.Header?.ToString(), PropertyPathOf(c), c.Visibility));
            DataGridManager.SetDataGridState(new DataGridState(DataGridId, columns));
        }

        private static string PropertyPathOf(DataGridColumn column)
        {
            var binding = (column as DataGridBoundColumn)?.Binding as Binding;
            return binding?.Path?.Path ?? (string.IsNullOrEmpty(column.SortMemberPath) ? null : column.SortMemberPath);
        }
    }
}
