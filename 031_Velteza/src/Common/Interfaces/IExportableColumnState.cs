namespace Velteza.Common.Interfaces
{
    /// <summary>
    /// A column of a data grid as it is exported: its id, shown header, bound property and visibility.
    /// </summary>
    public interface IExportableColumnState
    {
        /// <summary>
        /// The language-independent id of the column.
        /// </summary>
        string ColumnId { get; }

        /// <summary>
        /// The header text shown for the column.
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Path of the property the column shows.
        /// </summary>
        string PropertyPath { get; }

        /// <summary>
        /// True when the column is shown.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// The position of the column as the grid shows it.
        /// </summary>
        int DisplayIndex { get; }
    }
}
