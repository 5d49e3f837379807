/*
 * Records a flow served by a port, with its name, the queue it is mapped to and a view mode, all
 * persisted as XML attributes. The flow object itself is not persisted. Assigning Flow subscribes
 * through WeakEventManager, so the flow does not keep this object alive, and after that each Name
 * change on the flow is copied into Name. ClearFlow unsubscribes and must run while the old flow
 * is still assigned.
 */
using System;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using WeakEvent = System.Windows.WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>;


namespace Sinetplan.Domain.Network
{
    [Serializable]
    [XmlRoot(ElementName = "ServicedFlow")]
    public class AnpServicedFlow : AnpBase, IAnpServicedFlow
    {
        public AnpServicedFlow() 
        {
            
        }

        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value; 
                OnPropertyChanged("Name");
            }
        }

        [XmlAttribute(AttributeName = "MappedToQueue")]
        public int MappedToQueue
        {
            get { return mappedToQueue; }
            set 
            { 
                mappedToQueue = value; 
                OnPropertyChanged("MappedToQueue");
            }
        }

        [XmlAttribute(AttributeName = "View")]
        public ViewMode View
        {
            get { return view; }
            set
            {
                view = value;
                OnPropertyChanged("View");
            }
        }

        [XmlIgnore]
        public IAnpFlow Flow
        {
            get { return flow; }
            set 
            { 
                // The field is replaced before AssignFlow reads Flow, so the handler attaches to
                // the new flow. A handler on the previous flow stays attached unless ClearFlow ran
                // first. The flow's current name is not copied here; only later changes are.
                flow = value;
                AssignFlow();
                OnPropertyChanged("Flow"); 
            }
        }

        public void AssignFlow()
        {
            if (Flow != null)
            {
                WeakEvent.AddHandler(Flow, "PropertyChanged", Flow_PropertyChanged);
            }
        }

        public void ClearFlow()
        {
            if (Flow != null)
            {
                WeakEvent.RemoveHandler(Flow, "PropertyChanged", Flow_PropertyChanged);
            }
        }

        private void Flow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Name is mirrored. Assigning through the Name property raises this object's own
            // PropertyChanged.
            if (e.PropertyName == "Name" && Flow != null)
            {
                Name = Flow.Name;
            }
        }

        #region Private Declarations

        private string name;
        private int mappedToQueue;
        private ViewMode view;
        private IAnpFlow flow;
        #endregion
    }
}
