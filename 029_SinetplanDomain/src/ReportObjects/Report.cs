/*
 * Serves as the root object of the report: XmlSerializer writes it as a Report element with the
 * title, name and version, generation time, project and user details, summary, device, flow, port
 * and connection lists and the generic device description. Several properties are written under
 * element names that differ from their property names, such as Devices as ListOfDevices. The
 * Is...Generated flags, Images and ValidationPdfResults carry XmlIgnore, so they exist only in
 * memory and are lost when the report is written and read back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.ReportObjects
{
    [System.Serializable]
    [XmlRoot("Report")]
    public class Report
    {
        /// <summary>
        /// Creates every child object and collection up front, so code filling the report can add
        /// items to any list without null checks.
        /// </summary>
        public Report()
        {
            Title = string.Empty;
            SinetplanName = string.Empty;
            SinetplanVersion = string.Empty;
            GeneratedOn = string.Empty;
            ProjectInformation = new ProjectInformation();
            UserInformation = new UserInformation();
            SummaryOverview = new SummaryOverview();
            Flows = new ReportFlows();
            // The two top-ten lists reuse ReportPort and ReportConnection, the same item types as
            // Ports and Connections.
            Top10OverloadedPorts = new SerializableCollection<ReportPort>();
            Top10OverloadedConnections = new SerializableCollection<ReportConnection>();
            Devices = new SerializableCollection<ReportDevice>();
            Ports = new SerializableCollection<ReportPort>();
            Connections = new SerializableCollection<ReportConnection>();
            Images = new List<ReportImage>();
            GenericDeviceDescription = new ReportGenericDeviceDescription();
            ValidationPdfResults = new List<object>();
            ValidationResults = new SerializableCollection<object>();
        }

        [XmlElement(ElementName = "Title")]
        public string Title { get; set; }
        
        [XmlElement(ElementName = "SinetplanName")]
        public string SinetplanName { get; set; }

        [XmlElement(ElementName = "SinetplanVersion")]
        public string SinetplanVersion { get; set; }

        [XmlElement(ElementName = "GeneratedOn")]
        public string GeneratedOn { get; set; }

        [XmlElement(ElementName = "ProjectInformation")]
        public ProjectInformation ProjectInformation { get; set; }

        [XmlElement(ElementName = "UserInformation")]
        public UserInformation UserInformation { get; set; }

        [XmlElement(ElementName = "SummaryOverview")]
        public SummaryOverview SummaryOverview { get; set; }

        [XmlElement(ElementName = "Top10OverloadedPorts")]
        public SerializableCollection<ReportPort> Top10OverloadedPorts { get; set; }

        [XmlElement(ElementName = "Top10OverloadedConnections")]
        public SerializableCollection<ReportConnection> Top10OverloadedConnections { get; set; }

        /// <summary>
        /// Written as ResultsOfValidation; items are typed as object, so the list is not tied to
        /// one result type.
        /// </summary>
        [XmlElement(ElementName = "ResultsOfValidation")]
        public SerializableCollection<object> ValidationResults { get; set; }

        [XmlElement(ElementName = "ListOfDevices")]
        public SerializableCollection<ReportDevice> Devices { get; set; }

        [XmlElement(ElementName = "ListOfFlows")]
        public ReportFlows Flows { get; set; }

        /// <summary>
        /// Written as ListOfQueueMemoryUtilization; each ReportPort in it carries a
        /// QueueMemoryUtilization value.
        /// </summary>
        [XmlElement(ElementName = "ListOfQueueMemoryUtilization")]
        public SerializableCollection<ReportPort> Ports { get; set; }

        [XmlElement(ElementName = "ListOfConnectionDetails")]
        public SerializableCollection<ReportConnection> Connections { get; set; }

        [XmlElement(ElementName = "GenericDeviceDescriptionSettings")]
        public ReportGenericDeviceDescription GenericDeviceDescription { get; set; }

        /// <summary>
        /// These flags are not serialized, so after reading a report back from XML each one is
        /// false until set again.
        /// </summary>
        [XmlIgnore]
        public bool IsTop10OverloadedPortsGenerated { get; set; }

        [XmlIgnore]
        public bool IsTop10OverloadedConnectionsGenerated { get; set; }

        [XmlIgnore]
        public bool IsSummaryOverviewGenerated { get; set; }

        [XmlIgnore]
        public bool IsListOfDevicesGenerated { get; set; }

        [XmlIgnore]
        public bool IsListOfFlowsGenerated { get; set; }

        [XmlIgnore]
        public bool IsPortsGenerated { get; set; }

        [XmlIgnore]
        public bool IsConnectionsGenerated { get; set; }

        [XmlIgnore]
        public bool IsImagesGenerated { get; set; }

        [XmlIgnore]
        public bool IsGenericDeviceDescriptionGenerated { get; set; }

        /// <summary>
        /// Images hold file paths and sizes rather than image data and are not part of the XML.
        /// </summary>
        [XmlIgnore]
        public List<ReportImage> Images { get; set; }

        /// <summary>
        /// Not serialized, unlike ValidationResults, which is written as ResultsOfValidation.
        /// </summary>
        [XmlIgnore]
        public List<object> ValidationPdfResults { get; set; }
    }
}
