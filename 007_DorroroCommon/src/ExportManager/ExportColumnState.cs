/*
 * Describes one column of an export: its header, translated header, property paths and an optional
 * converter that turns a value into text. Every constructor chains to the parameterless one, so
 * ColumnType starts as Data.
 */
namespace Dorroro.Common.ExportManager
{
    using System;
    using Velteza.Common.Interfaces;

    public class ExportColumnState
    {
        public ExportColumnState()
        {
            ColumnType = ExportColumnType.Data;
        }

        public ExportColumnState(IExportableColumnState columnState)
            : this()
        {
            // Header takes the column id, not its display header; the display text goes to
            // TranslatedHeader.
            Header = columnState.ColumnId;
            TranslatedHeader = columnState.Header;
            PropertyPath = columnState.PropertyPath;
        }

        public ExportColumnState(IExportableColumnState columnState, Func<object, string> propertyConverter)
            : this(columnState)
        {
            PropertyConverter = propertyConverter;
        }

        public string Header { get; set; }
        public string TranslatedHeader { get; set; }

        public string PropertyPath { get; set; }
        public string ListPropertyPath { get; set; }

        public string ConditionPropertyPath { get; set; }

        public bool HasPropertyConverter
        {
            get{return PropertyConverter != null;}
        }

        public Func<object, string> PropertyConverter { get; set; }

        public ExportColumnType ColumnType { get; set; }
        
    }
}
