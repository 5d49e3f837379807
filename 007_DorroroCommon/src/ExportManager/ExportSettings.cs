namespace Dorroro.Common.ExportManager
{
    using System.Collections.Generic;
    using System.Globalization;
    using Dorroro.Domain;
    using Velteza.Common.Interfaces;

    /// <summary>
    /// What one export writes and where: the topology (or topologies), the target path, the
    /// columns and the optional parts of a report.
    /// </summary>
    public class ExportSettings
    {
        public ExportSettings()
        {
            Topologies = new List<Topology>();
            ColumnStates = new List<ExportColumnState>();
            DeviceListColumnStates = new List<IExportableColumnState>();
            Culture = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// The topology the export is made of.
        /// </summary>
        public Topology Topology { get; set; }

        /// <summary>
        /// All topologies of a multi-topology export (for instance a comparison).
        /// </summary>
        public IList<Topology> Topologies { get; set; }

        /// <summary>
        /// The file the export writes.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The picture of the topology that a PDF report embeds, once it is printed.
        /// </summary>
        public string PathToTopologyPicture { get; set; }

        /// <summary>
        /// The user's comment printed on the cover page.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// The culture numbers and texts of a CSV export are written in.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// The columns of a CSV export, in order.
        /// </summary>
        public IList<ExportColumnState> ColumnStates { get; set; }

        /// <summary>
        /// The device list columns as the grid shows them, for the report's device table.
        /// </summary>
        public IList<IExportableColumnState> DeviceListColumnStates { get; set; }

        public bool ExportAdditionalDetails { get; set; }

        public bool ExportModuleDetails { get; set; }

        public bool ExportComponentDetails { get; set; }

        /// <summary>
        /// Extra data an exporter needs, for instance the measurement values of a PROFIenergy export.
        /// </summary>
        public object Args { get; set; }
    }
}
