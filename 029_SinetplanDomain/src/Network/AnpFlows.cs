/*
 * Holds the flow list of a network plan and keeps it free of duplicates. AddFlows feeds each item
 * through AddFlow, which appends a flow only when the list's Contains check fails, while
 * RemoveFlow simply removes it. UpdateTypePlates is a separate pass that overwrites each flow's
 * traffic parameters from its attached type plate. The list is created in the constructor, and the
 * FlowList setter raises PropertyChanged for bound views.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// View model for a collection of <see cref="AnpFlow"/>
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Flows")]
    public class AnpFlows : AnpBase
    {
        public AnpFlows()
        {
            FlowList = new SerializableCollection<IAnpFlow>();
        }

        [XmlElement("FlowList")]
        public SerializableCollection<IAnpFlow> FlowList
        {
            get { return flows; }
            set
            {
                flows = value;
                OnPropertyChanged("FlowList");
            }
        }

        public void AddFlow(IAnpFlow flow)
        {
            if (!FlowList.Contains(flow))
                FlowList.Add(flow);
        }

        public void RemoveFlow(IAnpFlow flow)
        {
            FlowList.Remove(flow);

        }

        public void UpdateTypePlates()
        {
            foreach (var anpFlow in FlowList)
            {
                if (anpFlow.TypePlate != null)
                {
                    // Flows without a type plate keep their own values. For the rest, these six
                    // settings are copied over each time, so edits made directly on such a flow
                    // are replaced on every call.
                    anpFlow.MaxPacketSize = anpFlow.TypePlate.MaxPacketSize;
                    anpFlow.Burst = anpFlow.TypePlate.Burst;
                    anpFlow.SustainableRate = anpFlow.TypePlate.SustainableRate;
                    anpFlow.TransmissionType = anpFlow.TypePlate.TransmissionType;
                    anpFlow.TrafficClass = anpFlow.TypePlate.TrafficClass;
                    anpFlow.Protocol = anpFlow.TypePlate.Protocol;
                }
            }
        }

        public void AddFlows(IEnumerable<IAnpFlow> flows)
        {
            foreach (var anpFlow in flows)
            {
                AddFlow(anpFlow);
            }
        }

        #region Private Declarations

        private SerializableCollection<IAnpFlow> flows;
        #endregion
    }
}
