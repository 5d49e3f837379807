using System.Collections.Generic;

namespace Velteza.UI.Common.Interfaces
{
    /// <summary>
    /// The remembered columns of one data grid, in display order.
    /// </summary>
    public interface IDataGridState
    {
        string DataGridId { get; }

        IEnumerable<IColumnState> GetColumnStates();
    }
}
