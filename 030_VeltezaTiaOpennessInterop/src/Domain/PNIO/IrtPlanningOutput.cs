/*
 * Root object for deserializing an IRT_PlanningOutput document; XmlSerializer fills the version
 * info, globals, topology and results objects and the three lists, each from its own element.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("IRT_PlanningOutput")]
    public class IrtPlanningOutput
    {
        /// <summary>
        /// Starts the three lists empty so a new object never exposes a null list; XmlSerializer
        /// also needs this public parameterless constructor.
        /// </summary>
        public IrtPlanningOutput()
        {
            this.SwitchTypes = new List<IrtPlanningSwitchType>();
            this.Messages = new List<IrtPlanningMessage>();
            this.Switches = new List<IrtPlanningSwitch>();
        }

        [XmlElement("VersionInfo")]
        public IrtPlanningVersionInfo VersionInfo { get; set; }

        [XmlElement("Globals")]
        public IrtPlanningGlobals Globals { get; set; }

        /// <summary>
        /// XmlArray plus XmlArrayItem expects a SwitchTypes wrapper element holding repeated
        /// SwitchType children; Messages and Switches follow the same pattern.
        /// </summary>
        [XmlArray("SwitchTypes")]
        [XmlArrayItem("SwitchType")]
        public List<IrtPlanningSwitchType> SwitchTypes { get; set; }

        [XmlElement("Topology")]
        public IrtPlanningTopology Topology { get; set; }

        [XmlArray("Messages")]
        [XmlArrayItem("Message")]
        public List<IrtPlanningMessage> Messages { get; set; }

        [XmlArray("Switches")]
        [XmlArrayItem("Switch")]
        public List<IrtPlanningSwitch> Switches { get; set; }

        [XmlElement("Results")]
        public IrtPlanningResults Results { get; set; }
    }
}
