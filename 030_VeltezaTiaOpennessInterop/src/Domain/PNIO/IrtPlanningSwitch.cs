namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Planning result of one switch: its periods, message counts, receive ports and the ports
    /// that begin or end the red group. The lists start empty.
    /// </summary>
    [Serializable]
    [XmlRoot("Switch")]
    public class IrtPlanningSwitch
    {
        /// <summary>
        /// XmlSerializer uses this constructor. The lists therefore exist even when the XML holds
        /// none of their elements.
        /// </summary>
        public IrtPlanningSwitch()
        {
            this.RxPorts = new List<IrtPlanningSwitchRxPort>();
            this.RedBeginEndGroupPorts = new List<IrtPlanningRedBeginEndGroupPort>();
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Type")]
        public string Type { get; set; }

        /// <summary>
        /// Single elements missing from the XML stay null.
        /// </summary>
        [XmlElement("MsgCount")]
        public IrtPlanningSwitchMsgCount MsgCount { get; set; }

        [XmlElement("LocalPeriod")]
        public IrtPlanningSwitchLocalPeriod LocalPeriod { get; set; }

        [XmlElement("LocalRxPeriodNoSync")]
        public IrtPlanningSwitchLocalRxPeriodNoSync LocalRxPeriodNoSync { get; set; }

        [XmlElement("TxRxPeriod")]
        public IrtPlanningSwitchTxRxPeriod TxRxPeriod { get; set; }

        [XmlElement("TxRxPeriodsByPhase")]
        public IrtPlanningTxRxPeriodsByPhase TxRxPeriodsByPhase { get; set; }

        [XmlElement("TxRxPeriodsByReduction")]
        public IrtPlanningTxRxPeriodsByReduction TxRxPeriodsByReduction { get; set; }

        [XmlElement("MaxTxRxPeriod")]
        public IrtPlanningTxRxPeriod MaxTxRxPeriod { get; set; }

        /// <summary>
        /// With XmlElement, each item is a repeated RxPort element directly under Switch, with no
        /// wrapping element.
        /// </summary>
        [XmlElement("RxPort")]
        public List<IrtPlanningSwitchRxPort> RxPorts { get; set; }

        /// <summary>
        /// Items are Port elements inside one RedBeginEndGroup wrapper.
        /// </summary>
        [XmlArray("RedBeginEndGroup")]
        [XmlArrayItem("Port")]
        public List<IrtPlanningRedBeginEndGroupPort> RedBeginEndGroupPorts { get; set; }
    }
}
