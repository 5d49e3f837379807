using System.Collections.Generic;
using Velteza.Common.Interfaces;

namespace Velteza.UI.Common.Interfaces
{
    /// <summary>
    /// Keeps the column states of the program's data grids, by grid id, across runs.
    /// </summary>
    public interface IDataGridManager
    {
        /// <summary>
        /// The state of the grid <paramref name="dataGridId"/>; null when none is known.
        /// </summary>
        IDataGridState GetDataGridState(string dataGridId);

        /// <summary>
        /// Stores the state of a grid under its id, replacing an earlier one.
        /// </summary>
        void SetDataGridState(IDataGridState state);

        /// <summary>
        /// The columns of the grid <paramref name="dataGridId"/> as export columns; empty when none is known.
        /// </summary>
        IList<IExportableColumnState> GetExportableColumns(string dataGridId);

        /// <summary>
        /// Writes the known states to the options.
        /// </summary>
        void Save();
    }
}
