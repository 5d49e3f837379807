using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velteza.UI.Common.Interfaces;

namespace Velteza.UI.Common.DataGrid.State
{
    /// <summary>
    /// The columns of one data grid in display order, with a plain text form for the options file:
    /// one line a column, its id, header, property path and visibility separated by tabs.
    /// </summary>
    public class DataGridState : IDataGridState
    {
        private readonly List<ColumnState> columns;

        public DataGridState(string dataGridId, IEnumerable<ColumnState> columns)
        {
            DataGridId = dataGridId;
            this.columns = columns?.ToList() ?? new List<ColumnState>();
            for (var i = 0; i < this.columns.Count; i++)
                this.columns[i].DisplayIndex = i;
        }

        public string DataGridId { get; }

        public IEnumerable<IColumnState> GetColumnStates()
        {
            return columns;
        }

        public IEnumerable<ColumnState> Columns => columns;

        /// <summary>
        /// The text form of the columns.
        /// </summary>
        public string Serialize()
        {
            return string.Join("\n", columns.Select(c => string.Join("\t", Clean(c.ColumnId), Clean(c.Header), Clean(c.PropertyPath), c.Visibility)));
        }

        /// <summary>
        /// Reads the text form of <see cref="Serialize"/>; lines that are not four fields are skipped.
        /// </summary>
        public static DataGridState Deserialize(string dataGridId, string text)
        {
            var states = new List<ColumnState>();
            foreach (var line in (text ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = line.Split('\t');
                if (fields.Length != 4 || !Enum.TryParse(fields[3], out Visibility visibility))
                    continue;

                states.Add(new ColumnState(NullIfEmpty(fields[0]), NullIfEmpty(fields[1]), NullIfEmpty(fields[2]), visibility));
            }

            return new DataGridState(dataGridId, states);
        }

        private static string Clean(string value)
        {
            return (value ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ');
        }

        private static string NullIfEmpty(string value)
        {
            return value.Length == 0 ? null : value;
        }
    }
}
