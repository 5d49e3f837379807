using Dorroro.Common.Events;
using System;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Provides methods for exporting a topology to pdf.
    /// </summary>
    public interface ITopologyToPdfExporter
    {
        /// <summary>
        /// Event when the export is finished (maybe failed too);
        /// </summary>
		event EventHandler<PdfReportArgs> PdfExportIsFinished;

        /// <summary>
        /// Exports data to pdf.
        /// </summary>
        void Export(ExportManager.ExportSettings settings);
    }
}
