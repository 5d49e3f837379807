namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using System.IO;
    using System.Linq;
    using Dorroro.Common.ExportManager;
    using Velteza.Common.Extensions;

    /// <summary>
    /// Writes the devices of the topology as CSV: the file name in the first row, the headers of the
    /// device list's visible columns (in their display order) in the second, then one row per device
    /// with the value of each column's property path.
    /// </summary>
    public class TopologyToCsvExporter
    {
        public void Export(ExportSettings settings)
        {
            settings.ColumnStates = settings.DeviceListColumnStates.Where(c => c.IsVisible).OrderBy(c => c.DisplayIndex)
                .Select(c => new ExportColumnState(c)).ToList();
            var exportData = new CsvExportData(settings.ColumnStates, settings.Topologies.Count, settings.Culture);
            exportData.SetValue(Path.GetFileNameWithoutExtension(settings.Path), exportData.MainHeaderRecord, settings.ColumnStates.First().Header);
            foreach (var column in settings.ColumnStates)
            {
                exportData.SetValue(column.TranslatedHeader, exportData.ColumnHeaderRecord, column.Header);
            }

            exportData.ResetIndexes();
            foreach (var device in settings.Topology.DeviceCollection)
            {
                var record = exportData.GetRecordAt(exportData.GlobalIndex++);
                foreach (var column in settings.ColumnStates)
                {
                    exportData.SetValue(GetValue(device, column.PropertyPath), record, column.Header);
                }
            }

            new CsvExportFileEngine(exportData.RecordClass, settings.Culture).WriteFile(settings.Path, exportData.Records);
        }

        /// <summary>
        /// Follows the dotted property path from the device; a null on the way gives an empty text,
        /// an enum value its description.
        /// </summary>
        private static string GetValue(object instance, string propertyPath)
        {
            object value = instance;
            foreach (var name in propertyPath.Split('.'))
            {
                value = value?.GetType().GetProperty(name)?.GetValue(value, null);
            }

            return value is Enum enumValue ? enumValue.GetDescription(", ") : value?.ToString() ?? string.Empty;
        }
    }
}
