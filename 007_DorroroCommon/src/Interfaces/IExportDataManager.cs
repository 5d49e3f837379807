using Dorroro.Domain;
using Velteza.Common.Interfaces;
using System.Collections.Generic;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// The DataManager, which handles all related functions of the DataExport model   
    /// </summary>
    public interface IExportDataManager
    {
        #region Public Properties

        /// <summary>
        /// Gets or Sets the IsExportTopologyToXmlEnabled property.
        /// </summary>
        bool IsExportTopologyToXmlEnabled { get; set; }

        /// <summary>
        /// Gets or Sets the IsExportTopologyToPdfEnabled property.
        /// </summary>
        bool IsExportTopologyToPdfEnabled { get; set; }

        /// <summary>
        /// Property to indicate if the topology should be exported as XML
        /// </summary>
        bool ExportTopologyToXml { get; set; }

        /// <summary>
        /// Property to indicate if the topology gets exported as an image format.
        /// </summary>
        bool ExportTopologyAsPicture { get; set; }

        /// <summary>
        /// Property to indicate if the device details should be exported in the csv file
        /// </summary>
        bool IncludeAdditionalDetailsToCsv { get; set; }

        /// <summary>
        /// Property to indicate if the device details should be exported in the pdf file
        /// </summary>
        bool IncludeAdditionalDetailsToPdf { get; set; }

        /// <summary>
        /// Property to indicate if the additonal details should be exported
        /// </summary>
        bool ExportAdditionalDetails { get; }

        /// <summary>
        /// Property to indicate if the topology should be exported as CSV
        /// </summary>
        bool ExportTopologyAsCsv { get; set; }

        /// <summary>
        /// Property to indicate if the topology should be exported as PDF
        /// </summary>
        bool ExportTopologyAsPdf { get; set; }

        /// <summary>
        /// Property to indicate if the topology documentation should be exported
        /// </summary>
        bool ExportDocumentation { get; set; }

        /// <summary>
        /// Gets or sets the ExportedTopologies property.
        /// </summary>
        IList<Topology> ExportedTopologies { get; set; }

        /// <summary>
        /// Gets and sets the ColumnState property.
        /// </summary>
        IList<IExportableColumnState> ColumnStates { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Exports the module details to a CSV file. The CSV file will have the module details.
        /// </summary>
        /// <returns>True, if export is successful.</returns>
        bool ExportModuleDetails();

        /// <summary>
        /// Exports the component details to a CSV file.
        /// </summary>
        /// <returns>True if export is successful.</returns>
        bool ExportComponentDetails();

        #endregion
    }
}
