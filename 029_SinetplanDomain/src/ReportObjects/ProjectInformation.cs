/*
 * Holds the project description that XmlSerializer writes under a ProjectInformation element in
 * the report. Each property is a plain string with no checks on its content.
 */
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [XmlRoot("ProjectInformation")]
    public class ProjectInformation
    {
        /// <summary>
        /// Starts each field as an empty string rather than null, so XmlSerializer writes every
        /// element even when nothing was entered.
        /// </summary>
        public ProjectInformation()
        {
            ProjectName = string.Empty;
            SystemSupplier = string.Empty;
            PlantDesignation = string.Empty;
            Plant = string.Empty;
            Hall = string.Empty;
            Factory = string.Empty;
            Station = string.Empty;
            Comments = string.Empty;
        }

        public string ProjectName { get; set; }

        public string SystemSupplier { get; set; }

        public string PlantDesignation { get; set; }

        public string Plant { get; set; }

        public string Hall { get; set; }

        public string Factory { get; set; }

        public string Station { get; set; }

        public string Comments { get; set; }
    }
}
