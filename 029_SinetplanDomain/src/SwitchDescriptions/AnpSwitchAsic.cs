namespace Sinetplan.Domain.SwitchDescriptions
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using Common;
    using Dorroro.Utilities.SerializableCollections;


    [GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    [XmlRootAttribute("Asic", Namespace = "http://siemens.com/DeviceDescriptionSchema",
         IsNullable = true)]
    public class AnpSwitchAsic : AnpBase
    {
        private int id;
        private string portIdsInAsic;

        private List<int> portIdsInAsicList;
        private ForwardingMode forwardingMode;
        private QueueMemoryStrategy queueMemoryStrategy;
        private long queueMemory;
        private SerializableCollection<AnpSwitchInternalPort> internalPortList;


        public AnpSwitchAsic()
        {
            PortIdsInAsicList = new List<int>();
            InternalPortList = new SerializableCollection<AnpSwitchInternalPort>();
        }


        [XmlAttributeAttribute(AttributeName = "Id")]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }


        [XmlAttributeAttribute(AttributeName = "PortIdsInAsic")]
        public string PortIdsInAsic
        {
            get
            {
                portIdsInAsic = string.Join(",", PortIdsInAsicList);

                return portIdsInAsic;
            }
            set
            {
                portIdsInAsic = value;

                if (!string.IsNullOrEmpty(portIdsInAsic))
                {
                    var tmpList = portIdsInAsic.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    PortIdsInAsicList = tmpList.ConvertAll(x => int.Parse(x)).ToList();
                }

                OnPropertyChanged("PortIdsInAsic");
            }
        }


        [XmlIgnore]
        public List<int> PortIdsInAsicList
        {
            get { return portIdsInAsicList; }
            set
            {
                portIdsInAsicList = value;
                OnPropertyChanged("PortIdsInAsicList");
            }
        }


        [XmlAttributeAttribute(AttributeName = "ForwardingMode")]
        public ForwardingMode ForwardingMode
        {
            get { return forwardingMode; }
            set
            {
                forwardingMode = value;
                OnPropertyChanged("ForwardingMode");
            }
        }


        [XmlAttributeAttribute(AttributeName = "QueueMemoryStrategy")]
        public QueueMemoryStrategy QueueMemoryStrategy
        {
            get { return queueMemoryStrategy; }
            set
            {
                queueMemoryStrategy = value;
                OnPropertyChanged("QueueMemoryStrategy");
            }
        }


        [XmlAttributeAttribute(AttributeName = "QueueMemory")]
        public long QueueMemory
        {
            get { return queueMemory; }
            set
            {
                queueMemory = value;
                OnPropertyChanged("QueueMemory");
            }
        }


        [XmlElement(ElementName = "InternalPortList")]
        public SerializableCollection<AnpSwitchInternalPort> InternalPortList
        {
            get { return internalPortList; }
            set
            {
                internalPortList = value;
                OnPropertyChanged("InternalPortList");
            }
        }
    }
}
