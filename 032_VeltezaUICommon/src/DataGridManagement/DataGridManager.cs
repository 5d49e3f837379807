using System.Collections.Generic;
using System.Linq;
using Velteza.Common.Interfaces;
using IOptionsManagerV2 = Velteza.Services.Interfaces.IOptionsManagerV2;
using Velteza.UI.Common.Controls.EnhancedDataGridV2;
using Velteza.UI.Common.DataGrid.State;
using Velteza.UI.Common.Interfaces;

namespace Velteza.Core.DataGridManagement
{
    /// <summary>
    /// Keeps the column states of the data grids by grid id. States are read from the options on
    /// creation, reported by each <see cref="EnhancedDataGridV2"/> with a grid id, and written back
    /// to the options by <see cref="Save"/>. Creating it makes it the manager the grids report to.
    /// </summary>
    public class DataGridManager : IDataGridManager
    {
        private const string StatesKey = "DataGridStates";
        private const string StateKeyPrefix = "DataGridState.";

        private readonly IOptionsManagerV2 optionsManager;
        private readonly Dictionary<string, DataGridState> states = new Dictionary<string, DataGridState>();
        private readonly object statesLock = new object();

        public DataGridManager(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
            Load();
            // The static is overwritten, so grids report to the manager created last.
            EnhancedDataGridV2.DataGridManager = this;
        }

        public IDataGridState GetDataGridState(string dataGridId)
        {
            if (string.IsNullOrEmpty(dataGridId))
                return null;

            lock (statesLock)
            {
                return states.TryGetValue(dataGridId, out var state) ? state : null;
            }
        }

        public void SetDataGridState(IDataGridState state)
        {
            if (state == null || string.IsNullOrEmpty(state.DataGridId))
                return;

            // Columns of another type are rebuilt as ColumnState from ColumnId, Header,
            // PropertyPath and Visibility. Only these four survive Save.
            var columns = state.GetColumnStates().Select(c => c as ColumnState ?? new ColumnState(c.ColumnId, c.Header, c.PropertyPath, c.Visibility));
            lock (statesLock)
            {
                // Replaces any earlier state of this grid.
                states[state.DataGridId] = new DataGridState(state.DataGridId, columns);
            }
        }

        public IList<IExportableColumnState> GetExportableColumns(string dataGridId)
        {
            // An unknown or empty id gives an empty list, never null.
            var state = GetDataGridState(dataGridId) as DataGridState;
            return state == null
                ? new List<IExportableColumnState>()
                : state.Columns.Cast<IExportableColumnState>().ToList();
        }

        public void Save()
        {
            lock (statesLock)
            {
                // The ids are stored joined by ';'. Load splits on it, so a grid id must not
                // contain ';'.
                optionsManager.SetOptionValue(StatesKey, string.Join(";", states.Keys), false);
                foreach (var state in states.Values)
                {
                    optionsManager.SetOptionValue(StateKeyPrefix + state.DataGridId, state.Serialize(), false);
                }
            }

            // Storing happens outside the lock, so grids can still report their states meanwhile.
            optionsManager.SaveOptions();
        }

        private void Load()
        {
            var ids = optionsManager.GetOptionValue<string>(StatesKey);
            if (ids.IsFailure || string.IsNullOrEmpty(ids.Value))
                return;

            // Empty pieces are dropped: "a;;b" yields a and b.
            foreach (var id in ids.Value.Split(';').Where(i => i.Length > 0))
            {
                var text = optionsManager.GetOptionValue<string>(StateKeyPrefix + id);
                // An id without a stored state is left out and is not stored again by Save.
                if (text.IsSuccess)
                    states[id] = DataGridState.Deserialize(id, text.Value);
            }
        }
    }
}
