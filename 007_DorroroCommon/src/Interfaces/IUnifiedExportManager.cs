using System;
using Dorroro.Common.Events;
using Dorroro.Common.ExportManager;
using Velteza.Common.Base;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Writes the exports that the unified export dialog asks for, each with the exporter of its kind.
    /// </summary>
    public interface IUnifiedExportManager
    {
        /// <summary>
        /// Writes the topology of <paramref name="settings"/> to its path as XML.
        /// </summary>
        Result ExportTopologyToXml(ExportSettings settings);

        /// <summary>
        /// Writes the devices of the topology of <paramref name="settings"/> to its path as CSV, with the
        /// device list columns of its <c>DeviceListColumnStates</c>.
        /// </summary>
        Result ExportTopologyToCsv(ExportSettings settings);

        /// <summary>
        /// Writes the PROFIenergy devices of the topology (modes, commands, controllers) as CSV.
        /// </summary>
        Result ExportProfiEnergyDevicesToCsv(ExportSettings settings);

        /// <summary>
        /// Writes the measured PROFIenergy values of the topology's devices as CSV; <c>Args</c> holds
        /// the measurement values to write.
        /// </summary>
        Result ExportProfiEnergyValuesToCsv(ExportSettings settings);

        /// <summary>
        /// Starts the PDF report of the topology; <see cref="PdfExportIsFinished"/> tells when it is written.
        /// </summary>
        Result ExportTopologyToPdf(ExportSettings settings);

        /// <summary>
        /// Raised when a PDF report is written or failed (its error message is then set).
        /// </summary>
        event EventHandler<PdfReportArgs> PdfExportIsFinished;
    }
}
