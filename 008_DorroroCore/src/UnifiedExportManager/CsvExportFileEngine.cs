namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using System.Globalization;
    using System.Text;
    using FileHelpers;
    using FileHelpers.Options;

    /// <summary>
    /// Writes the records of a <see cref="CsvExportData"/> as UTF-8 text, the fields separated by the
    /// culture's list separator.
    /// </summary>
    public class CsvExportFileEngine : FileHelperEngine
    {
        public CsvExportFileEngine(Type recordClass, CultureInfo culture)
            : base(recordClass, Encoding.UTF8)
        {
            ((DelimitedRecordOptions)this.Options).Delimiter = culture.TextInfo.ListSeparator;
        }
    }
}
