namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using Dorroro.Common.Events;
    using Dorroro.Common.ExportManager;
    using Dorroro.Common.Interfaces;
    using Dorroro.Common.Logging;
    using Dorroro.Core.UnifiedExportManager.PDF;
    using Dorroro.Gui.Common.Helpers;
    using Velteza.Common.Base;

    /// <summary>
    /// Runs the exports of the unified export dialog with the exporters of this folder.
    /// </summary>
    public class UnifiedExportManager : IUnifiedExportManager
    {
        private readonly TopologyToXmlExporter topologyToXmlExporter = new TopologyToXmlExporter();
        private readonly TopologyToCsvExporter topologyToCsvExporter = new TopologyToCsvExporter();
        private readonly ProfiEnergyDevicesToCsvExporter profiEnergyDevicesToCsvExporter = new ProfiEnergyDevicesToCsvExporter();
        private readonly ProfiEnergyValuesToCsvExporter profiEnergyValuesToCsvExporter = new ProfiEnergyValuesToCsvExporter(new DeviceNameComparer());
        private readonly ITopologyToPdfExporter topologyToPdfExporter;

        public UnifiedExportManager(IWpfPrintManager wpfPrintManager)
        {
            this.topologyToPdfExporter = new TopologyToPdfExporter(wpfPrintManager);
            this.topologyToPdfExporter.PdfExportIsFinished += (sender, args) => this.PdfExportIsFinished?.Invoke(this, args);
        }

        public event EventHandler<PdfReportArgs> PdfExportIsFinished;

        public Result ExportTopologyToXml(ExportSettings settings)
        {
            return Export(this.topologyToXmlExporter.Export, settings);
        }

        public Result ExportTopologyToCsv(ExportSettings settings)
        {
            return Export(this.topologyToCsvExporter.Export, settings);
        }

        public Result ExportProfiEnergyDevicesToCsv(ExportSettings settings)
        {
            return Export(this.profiEnergyDevicesToCsvExporter.Export, settings);
        }

        public Result ExportProfiEnergyValuesToCsv(ExportSettings settings)
        {
            return Export(this.profiEnergyValuesToCsvExporter.Export, settings);
        }

        /// <summary>
        /// The topology is printed as a picture first; <see cref="PdfExportIsFinished"/> tells when
        /// the report is written, or why it is not.
        /// </summary>
        public Result ExportTopologyToPdf(ExportSettings settings)
        {
            return Export(this.topologyToPdfExporter.Export, settings);
        }

        /// <summary>
        /// A settings object without a topology writes no file and fails; a write error is logged
        /// and returned as a failed result.
        /// </summary>
        private static Result Export(Action<ExportSettings> export, ExportSettings settings)
        {
            if (settings.Topology == null)
            {
                return Result.Fail("No topology to export.");
            }

            try
            {
                export(settings);
                return Result.Ok();
            }
            catch (Exception ex)
            {
                DorroroLogger.LogException(ex);
                return Result.Fail(ex.Message);
            }
        }
    }
}
