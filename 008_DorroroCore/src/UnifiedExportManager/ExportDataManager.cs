namespace Dorroro.Core.UnifiedExportManager
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Dorroro.Common.Interfaces;
    using Dorroro.Gui.Common.Properties;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.WpfControls.ViewModels;
    using Velteza.Common.Interfaces;
    using Velteza.UI.Common.Services;

    /// <summary>
    /// What the unified export dialog exports: the toolbars of the topology and the comparison set the
    /// topologies and the device list columns, the dialog the choices. Module and component details
    /// are written as CSV to a file the user picks.
    /// </summary>
    public class ExportDataManager : IExportDataManager
    {
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;

        public ExportDataManager(IDialogService dialogService, IMessageBoxService messageBoxService)
        {
            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
            this.ExportedTopologies = new List<Topology>();
            this.ColumnStates = new List<IExportableColumnState>();
        }

        public bool IsExportTopologyToXmlEnabled { get; set; }

        public bool IsExportTopologyToPdfEnabled { get; set; }

        public bool ExportTopologyToXml { get; set; }

        public bool ExportTopologyAsPicture { get; set; }

        public bool IncludeAdditionalDetailsToCsv { get; set; }

        public bool IncludeAdditionalDetailsToPdf { get; set; }

        /// <summary>
        /// True when a chosen CSV or PDF export is to hold the additional details.
        /// </summary>
        public bool ExportAdditionalDetails => (this.ExportTopologyAsCsv && this.IncludeAdditionalDetailsToCsv) || (this.ExportTopologyAsPdf && this.IncludeAdditionalDetailsToPdf);

        public bool ExportTopologyAsCsv { get; set; }

        public bool ExportTopologyAsPdf { get; set; }

        public bool ExportDocumentation { get; set; }

        public IList<Topology> ExportedTopologies { get; set; }

        public IList<IExportableColumnState> ColumnStates { get; set; }

        /// <summary>
        /// One row per module of every device of the exported topologies (a device without modules
        /// gets a row of its own), after a header row. False when there is nothing to export.
        /// </summary>
        public bool ExportModuleDetails()
        {
            var rows = new List<List<string>>
            {
                new List<string>
                {
                    "#", Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_Name, Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_ModuleIndex,
                    Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_ModuleName, Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_VendorName,
                    Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_OrderNumber, Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_SerialNumber,
                    Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_SwRevision, Resources.Msg_DorroroCore_PdfReportGenerator_ModuleDetails_HwRevision
                }
            };

            var number = 1;
            foreach (var device in this.ExportedDevices())
            {
                var deviceCells = new List<string> { (number++).ToString(CultureInfo.InvariantCulture), device.NameOfStation };
                if (!device.Modules.Any())
                {
                    rows.Add(deviceCells);
                }

                foreach (var module in device.Modules)
                {
                    var row = new List<string>(deviceCells);
                    row.Add(module.ModuleIndex.ToString(CultureInfo.InvariantCulture));
                    row.Add(module.ModuleNameString);
                    row.Add(module.HasImRecord ? module.IMRecord.ManufacturerName : string.Empty);
                    row.Add(module.OrderNumber);
                    row.Add(module.SerialNumber);
                    row.Add(module.HasImRecord ? module.IMRecord.SoftwareRevision : string.Empty);
                    row.Add(module.HasImRecord ? module.IMRecord.HardwareRevision : string.Empty);
                    rows.Add(row);
                    // Further modules of the device leave the number and name cells empty.
                    deviceCells = new List<string> { string.Empty, string.Empty };
                }
            }

            return this.Export(rows);
        }

        /// <summary>
        /// One row per component of every device of the exported topologies, after a header row;
        /// devices without components get no row. False when there is nothing to export.
        /// </summary>
        public bool ExportComponentDetails()
        {
            var rows = new List<List<string>>
            {
                new List<string> { "#", "Device", "Component", "Order Number", "Serial Number", "SW version", "HW version" }
            };

            var number = 1;
            foreach (var device in this.ExportedDevices().Where(d => d.Components != null && d.Components.Count > 0))
            {
                var deviceCells = new List<string> { (number++).ToString(CultureInfo.InvariantCulture), device.NameOfStation };
                foreach (var component in device.Components)
                {
                    var row = new List<string>(deviceCells) { component.Name, component.OrderNumber, component.SerialNumber, component.FirmwareVersion, component.HardwareVersion };
                    rows.Add(row);
                    deviceCells = new List<string> { string.Empty, string.Empty };
                }
            }

            return this.Export(rows);
        }

        private IEnumerable<IDevice> ExportedDevices()
        {
            return this.ExportedTopologies.Where(t => t != null).SelectMany(t => t.DeviceCollection.ToList());
        }

        private bool Export(List<List<string>> rows)
        {
            // Only the header row: nothing to write.
            if (rows.Count < 2)
            {
                return false;
            }

            new DeviceListExportHelper<DeviceExport>(CultureInfo.CurrentCulture, this.dialogService, this.messageBoxService).ExportData(rows);
            return true;
        }
    }
}
