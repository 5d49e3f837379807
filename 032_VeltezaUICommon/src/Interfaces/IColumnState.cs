using System.Windows;

namespace Velteza.UI.Common.Interfaces
{
    /// <summary>
    /// The remembered state of one data grid column.
    /// </summary>
    public interface IColumnState
    {
        string ColumnId { get; }

        string Header { get; }

        string PropertyPath { get; }

        Visibility Visibility { get; }
    }
}
