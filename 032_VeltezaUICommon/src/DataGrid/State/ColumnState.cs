using System.Windows;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Interfaces;

namespace Velteza.UI.Common.DataGrid.State
{
    /// <summary>
    /// The remembered state of one column; it also serves as an export column.
    /// </summary>
    public class ColumnState : IColumnState, IExportableColumnState
    {
        public ColumnState(string columnId, string header, string propertyPath, Visibility visibility)
        {
            ColumnId = columnId;
            Header = header;
            PropertyPath = propertyPath;
            Visibility = visibility;
        }

        public string ColumnId { get; }

        public string Header { get; }

        public string PropertyPath { get; }

        public Visibility Visibility { get; }

        public bool IsVisible => Visibility == Visibility.Visible;

        /// <summary>
        /// The column's position in its grid's state, which keeps the columns in display order.
        /// </summary>
        public int DisplayIndex { get; set; }
    }
}
