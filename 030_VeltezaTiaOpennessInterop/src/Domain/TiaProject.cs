/*
 * Root object for a project serialized as a Project element: the name and TIA version are
 * attributes, followed by four wrapped lists of devices, IO systems, connections and IO data.
 */
namespace Velteza.Tia.Openness.Interop.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Velteza.Tia.Openness.Interop.Domain.HW;
    using Velteza.Tia.Openness.Interop.Domain.Network;
    using Velteza.Tia.Openness.Interop.Domain.PNIO;

    [Serializable]
    [XmlRoot("Project")]
    public class TiaProject
    {
        /// <summary>
        /// All four lists start empty, so a project missing any of these sections still exposes
        /// empty, non-null lists.
        /// </summary>
        public TiaProject()
        {
            this.Devices = new List<TiaDevice>();
            this.IoSystems = new List<TiaIoSystem>();
            this.Connections = new List<TiaConnection>();
            this.IoData = new List<IoData>();
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// The XML attribute is VersionOfTia while the property is TiaVersion; changing the quoted
        /// string changes which attribute is read and written.
        /// </summary>
        [XmlAttribute("VersionOfTia")]
        public string TiaVersion { get; set; }

        [XmlArray("Devices")]
        [XmlArrayItem("Device")]
        public List<TiaDevice> Devices { get; set; }

        [XmlArray("IoSystems")]
        [XmlArrayItem("IoSystem")]
        public List<TiaIoSystem> IoSystems { get; set; }

        [XmlArray("Connections")]
        [XmlArrayItem("Connection")]
        public List<TiaConnection> Connections { get; set; }

        [XmlArray("IoDataList")]
        [XmlArrayItem("IoData")]
        public List<IoData> IoData { get; set; }

    }
}
