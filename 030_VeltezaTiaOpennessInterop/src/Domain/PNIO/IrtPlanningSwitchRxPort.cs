/*
 * Maps an RxPort element with an optional LineRxDelay child and Msg children that sit directly
 * under RxPort with no wrapper. The constructor starts that list empty, so a port with no Msg
 * elements still has a list.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("RxPort")]
    public class IrtPlanningSwitchRxPort
    {
        public IrtPlanningSwitchRxPort()
        {
            this.RxPortMsgs = new List<IrtPlanningSwitchRxPortMsg>();
        }

        [XmlElement("LineRxDelay")]
        public IrtPlanningLineRxDelay LineRxDelay { get; set; }

        [XmlElement("Msg")]
        public List<IrtPlanningSwitchRxPortMsg> RxPortMsgs { get; set; }
    }
}
