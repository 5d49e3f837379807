namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using Dorroro.Common.ExportManager;
    using FileHelpers;
    using FileHelpers.Dynamic;

    /// <summary>
    /// The rows of a CSV export: a record class made at run time with one text field per export
    /// column (in the columns' order), and the records written so far. Row 0 is the main header (the
    /// export's title), row 1 the column headers, the data rows follow. MainIndex is the first row
    /// of the item being written, LocalItemIndex the row below it that a list column fills next.
    /// </summary>
    public class CsvExportData
    {
        private readonly Dictionary<string, FieldInfo> fieldsByHeader = new Dictionary<string, FieldInfo>();

        /// <param name="columnStates">The columns; each column's Header names its field.</param>
        /// <param name="topologyCount">The number of exported topologies; their rows follow one another, so it does not change the layout.</param>
        /// <param name="culture">Its list separator separates the fields.</param>
        public CsvExportData(IList<ExportColumnState> columnStates, int topologyCount, CultureInfo culture)
        {
            var builder = new DelimitedClassBuilder("CsvExportRecord", culture.TextInfo.ListSeparator);
            for (var i = 0; i < columnStates.Count; i++)
            {
                builder.AddField("Column" + i, typeof(string));
                builder.LastField.FieldQuoted = true;
                builder.LastField.QuoteMode = QuoteMode.OptionalForBoth;
            }

            this.RecordClass = builder.CreateRecordClass();
            var fields = this.RecordClass.GetFields();
            for (var i = 0; i < columnStates.Count; i++)
            {
                this.fieldsByHeader[columnStates[i].Header] = fields[i];
            }

            this.Records = new List<object>();
        }

        public Type RecordClass { get; }

        public IList<object> Records { get; }

        public object MainHeaderRecord => this.GetRecordAt(0);

        public object ColumnHeaderRecord => this.GetRecordAt(1);

        public int MainIndex { get; set; }

        public int GlobalIndex { get; set; }

        public int LocalItemIndex { get; set; }

        /// <summary>
        /// The data rows start at the first row not yet written.
        /// </summary>
        public void ResetIndexes()
        {
            this.MainIndex = this.Records.Count;
            this.GlobalIndex = this.Records.Count;
            this.LocalItemIndex = 0;
        }

        /// <summary>
        /// The record of the row, adding empty rows up to it where needed.
        /// </summary>
        public object GetRecordAt(int index)
        {
            while (this.Records.Count <= index)
            {
                this.AddEmptyRecord();
            }

            return this.Records[index];
        }

        public void AddEmptyRecord()
        {
            this.Records.Add(Activator.CreateInstance(this.RecordClass));
        }

        /// <summary>
        /// Writes the value into the field of the column whose Header is <paramref name="header"/>.
        /// </summary>
        public void SetValue(string value, object record, string header)
        {
            this.fieldsByHeader[header].SetValue(record, value);
        }
    }
}
