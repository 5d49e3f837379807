namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Dorroro.Common.ExportManager;
    using Dorroro.Common.Interfaces;
    using Dorroro.Core.Properties;
    using Dorroro.Domain;
    using Dorroro.Domain.ProfiEnergy;
    using Velteza.Common.Extensions;

    /// <summary>
    /// Exporter for ProfiEnergy values to a Csv-File
    /// </summary>
    public class ProfiEnergyValuesToCsvExporter
    {
        private readonly IProfiEnergyDeviceNameComparer deviceNameComparer;

        private List<PeMeasurementValueTemplateCsv> peMeasurementValueTemplateMembers = new List<PeMeasurementValueTemplateCsv>();

        private List<PeValuesCsvMembers> peValuesCsvMemebers = new List<PeValuesCsvMembers>();

        /// <summary>
        /// Row 3 holds the column headers written by CreateHeaders; rows 0 and 1 hold file name and
        /// time, and row 2 is left empty.
        /// </summary>
        private int headerRow = 3;

        private int deviceNameRow = 4;

        private int deviceTypeRow = 5;

        /// <summary>
        /// Parameter rows start here, one per template entry, so with 5 parameters they fill rows 6
        /// to 10.
        /// </summary>
        private int parametersRow = 6;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfiEnergyValuesToCsvExporter"/> class.
        /// </summary>
        /// <param name="deviceNameComparer">
        /// the comparer to compare Devices
        /// </param>
        public ProfiEnergyValuesToCsvExporter(IProfiEnergyDeviceNameComparer deviceNameComparer)
        {
            this.deviceNameComparer = deviceNameComparer;
        }

        /// <summary>
        /// Export ProfiEnergy Values to file according to set export settings
        /// </summary>
        /// <param name="settings">
        /// The settings to be used.
        /// </param>
        public void Export(ExportSettings settings)
        {
            // The template and device lists must be built first, because SetCollumnStates adds one
            // column per device and the record layout depends on it.
            this.CreateParameterTemplate(settings);
            this.SetCollumnStates(settings);
            // The record class is built from the column states, so they have to be set on settings
            // before this line.
            var exportData = new CsvExportData(settings.ColumnStates, settings.Topologies.Count, settings.Culture);
            this.CreateHeaders(settings, exportData);
            this.CreateExportedData(settings, exportData);

            // Write CSV-File
            var fileEngine = new CsvExportFileEngine(exportData.RecordClass, settings.Culture);
            fileEngine.WriteFile(settings.Path, exportData.Records);
        }

        /// <summary>
        /// Adds exported data to exportData
        /// </summary>
        /// <param name="settings">
        /// Export setting containing devices
        /// </param>
        /// <param name="exportData">
        /// Structure of .csv records
        /// </param>
        private void CreateExportedData(ExportSettings settings, CsvExportData exportData)
        {
            // Add devices names
            exportData.ResetIndexes();
            SetCell(exportData, this.deviceNameRow, 0, Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_DeviceName);
            SetCell(exportData, this.deviceTypeRow, 0, Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_DeviceType);

            // Add parameter and units
            for (int i = 0; i < this.peMeasurementValueTemplateMembers.Count; i++)
            {
                // The row is stored on the template so device values can later be placed by
                // matching Id rather than by list position.
                this.peMeasurementValueTemplateMembers[i].Row = this.parametersRow + i;
                SetCell(exportData, this.parametersRow + i, 0, this.peMeasurementValueTemplateMembers[i].Parameter);
                SetCell(exportData, this.parametersRow + i, 1, this.peMeasurementValueTemplateMembers[i].Unit);
            }

            // Add devices and values
            for (int i = 0; i < this.peValuesCsvMemebers.Count; i++)
            {
                // Name and type are read from the first parameter, so this expects at least one
                // measurement value in the template; an empty template throws here.
                SetCell(exportData, this.deviceNameRow, i + 2, this.peValuesCsvMemebers[i].PeValueParameters[0].DeviceName);
                SetCell(exportData, this.deviceTypeRow, i + 2, this.peValuesCsvMemebers[i].PeValueParameters[0].DeviceType);
                for (int j = 0; j < this.peValuesCsvMemebers[i].PeValueParameters.Count; j++)
                {
                    // Values whose Id is not in the template are skipped.
                    var parameter = this.peMeasurementValueTemplateMembers.FirstOrDefault(x => x.Id.Equals(this.peValuesCsvMemebers[i].PeValueParameters[j].Id));
                    if (parameter != null)
                    {
                        // Column i + 2 follows the parameter and unit columns, so the first device
                        // lands in column 2.
                        SetCell(exportData, parameter.Row, i + 2, this.peValuesCsvMemebers[i].PeValueParameters[j].Value);
                    }
                }
            }

            // Fill header collumn
            for (int i = 0; i < this.peValuesCsvMemebers.Count; i++)
            {
                // Starting at i + 3 writes empty text into the header cells of the per-device
                // columns, over the "Header n" text CreateHeaders put there.
                SetCell(exportData, this.headerRow, i + 3, string.Empty);
            }
        }

        private void SetCell(CsvExportData exportData, int rowIndex, int collumnIndex, string text)
        {
            // GetRecordAt is called for its side of making the row exist before Records is indexed
            // below.
            object record = exportData.GetRecordAt(rowIndex);
            // Columns are taken in the order GetFields returns the record class fields, which is
            // expected to match the column state order.
            List<FieldInfo> fields = exportData.Records[rowIndex].GetType().GetFields().ToList();
            fields[collumnIndex].SetValue(record, text);
        }

        private void SetCollumnStates(ExportSettings settings)
        {
            List<ExportColumnState> columnStates = new List<ExportColumnState>();

            // Parameter,unit,devices
            columnStates.Add(this.CreateExportColumnState("Parameter", Resources.Msg_DorroroCore_ProfiEnergyValuesToCsvExporter_ColumnHeader_Parameter, "ParameterName", "PeValueParameters", string.Empty));
            columnStates.Add(this.CreateExportColumnState("Unit", Resources.Msg_DorroroCore_ProfiEnergyValuesToCsvExporter_ColumnHeader_Unit, "ParameterUnit", "PeValueParameters", string.Empty));
            columnStates.Add(this.CreateExportColumnState("Devices", Resources.Msg_DorroroCore_ProfiEnergyValuesToCsvExporter_ColumnHeader_Devices, "ParameterValue", "PeValueParameters", string.Empty));

            // One collumn for each export topology
            for (int i = 0; i < this.peValuesCsvMemebers.Count; i++)
            {
                // Cell-only columns give each device a value column with no header binding.
                columnStates.Add(this.CreateExportColumnState("Header " + i.ToString(), "Header " + i.ToString(), string.Empty, string.Empty, string.Empty, ExportColumnType.CellOnly));
            }

            settings.ColumnStates = columnStates;
        }

        private void CreateHeaders(ExportSettings settings, CsvExportData exportData)
        {
            var column = settings.ColumnStates.FirstOrDefault();
            // Only the first column gets the file name in row 0 and the time in row 1.
            exportData.SetValue(Path.GetFileNameWithoutExtension(settings.Path), exportData.GetRecordAt(0), column.Header);
            exportData.SetValue(DateTime.Now.ToString("HH:mm:ss"), exportData.GetRecordAt(1), column.Header);
            // Adds row 2 as a blank spacer before the header row.
            exportData.AddEmptyRecord();

            exportData.SetValue(string.Empty, exportData.GetRecordAt(3), column.Header);
            foreach (var item in settings.ColumnStates)
            {
                exportData.SetValue(item.TranslatedHeader, exportData.GetRecordAt(3), item.Header);
            }
        }

        /// <summary>
        /// Creates a <see cref="ExportColumnState"/>.
        /// </summary>
        /// <param name="headerId">Id of the column (internal use only).</param>
        /// <param name="translatedHeader">Translated header</param>
        /// <param name="propertyPath">PropertyPath for HeaderBinding</param>
        /// <param name="listPropertyPath">PropertyPath for ListBinding</param>
        /// <param name="conditionPropertyPath">PropertyPath for conditional PI</param>
        /// <param name="columnType">Indicates if header and value are present</param>
        /// <returns>
        /// <see cref="ExportColumnState"/>.
        /// </returns>
        private ExportColumnState CreateExportColumnState(string headerId, string translatedHeader, string propertyPath, string listPropertyPath, string conditionPropertyPath, ExportColumnType columnType = ExportColumnType.HeaderAndCell)
        {
            var columnState = new ExportColumnState
            {
                Header = headerId,
                TranslatedHeader = translatedHeader,
                PropertyPath = propertyPath,
                ListPropertyPath = listPropertyPath,
                ConditionPropertyPath = conditionPropertyPath,
                ColumnType = columnType
            };
            return columnState;
        }

        /// <summary>
        /// Crates the PE-value template, lists all parameters and units
        /// </summary>
        /// <param name="settings">
        /// Export setting containing devices
        /// </param>
        private void CreateParameterTemplate(ExportSettings settings)
        {
            // Args must be a List<PeMeasurementValue>; any other type gives null and the loop
            // below throws.
            var peMeasurementValues = settings.Args as List<PeMeasurementValue>;
            // Both lists are cleared so one exporter instance can be reused for several exports.
            this.peMeasurementValueTemplateMembers.Clear();
            this.peValuesCsvMemebers.Clear();
            foreach (var item in peMeasurementValues)
            {
                this.peMeasurementValueTemplateMembers.Add(new PeMeasurementValueTemplateCsv()
                {
                    Id = item.Id,
                    Parameter = item.ToString(),
                    Unit = item.Units.GetDescription(", ")
                });
            }

            var comparer = this.deviceNameComparer;
            var devices =
                settings.Topology.DeviceCollection.Where(d => d.ProfiEnergyData.PeEntityClass > 1).
                    OrderBy(x => x.NameOfStation, comparer).
                    ToList();
            foreach (var device in devices)
            {
                this.peValuesCsvMemebers.Add(new PeValuesCsvMembers(device, peMeasurementValues));
            }
        }

        /// <summary>
        /// Value paramter, parameter, unit and header id
        /// </summary>
        private class PeMeasurementValueTemplateCsv
        {
            public string Parameter { get; set; }

            public string Unit { get; set; }

            public int Id { get; set; }

            public int Row { get; set; }
        }

        /// <summary>
        /// Groups every deviceParameter for one device
        /// </summary>
        private class PeValuesCsvMembers
        {
            public List<PeValueParameter> PeValueParameters { get; set; }

            /// <summary>
            /// Add's every device to comparison
            /// </summary>
            /// <param name="device">Device to be added</param>
            /// <param name="templateValues">Template for export parameter</param>
            public PeValuesCsvMembers(IDevice device, List<PeMeasurementValue> templateValues)
            {
                // Each device gets one entry per template value, in template order, so every row
                // has a cell.
                this.PeValueParameters = new List<PeValueParameter>();
                foreach (var templateValue in templateValues)
                {
                    this.PeValueParameters.Add(new PeValueParameter()
                    {
                        DeviceName = device.NameOfStation,
                        DeviceType = device.DeviceType,
                        Id = templateValue.Id,
                        Value = "-"
                    });
                }

                // set all values to device
                foreach (var measuredValue in device.ProfiEnergyData.Measurement.MeasurementValues)
                {
                    // The Id of the measurement is cast to int to match the template Id; a value
                    // with no matching template entry is dropped.
                    var parameter = this.PeValueParameters.FirstOrDefault(x => x.Id.Equals((int)measuredValue.Id));
                    if (parameter != null)
                    {
                        parameter.Value = measuredValue.Value.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Id and value for one device
        /// </summary>
        private class PeValueParameter
        {
            /// <summary>
            /// Gets or sets the id.
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Gets or sets name of device.
            /// </summary>
            public string DeviceName { get; set; }

            /// <summary>
            /// Gets or sets device type.
            /// </summary>
            public string DeviceType { get; set; }
        }
    }
}
