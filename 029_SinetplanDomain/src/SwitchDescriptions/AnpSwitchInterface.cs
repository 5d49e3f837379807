namespace Sinetplan.Domain.SwitchDescriptions {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Xml.Serialization;

    using Dorroro.Domain;
    using Dorroro.Utilities.SerializableCollections;

    using Sinetplan.Domain.Common;
    using Sinetplan.Domain.Properties;

    [Serializable]
    [GeneratedCode("System.Xml", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlRoot("Interface", Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    [XmlType(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    public class AnpSwitchInterface : AnpBaseValidationExtended, IViewProperties {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(AnpSwitchInterface));

        private Int32         id;
        private string        xid;
        private Int64         queueMemory;
        private QueueMemoryStrategy queueMemoryStrategy;
        private Boolean       isExpanded;
        private Boolean       isExpandedLvl1;
        private Boolean       isExpandedLvl2;
        private Boolean       isSelected;
        private SerializableCollection<AnpSwitchPort> portList;



        public AnpSwitchInterface() {
            // necessary on deserialization
            this.PortList = new SerializableCollection<AnpSwitchPort>();
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(
                this.PortList,
                nameof(INotifyCollectionChanged.CollectionChanged),
                (sender, args) => {
                    this.OnErrorsChanged(PropertyNameOf.QueueMemory);
                });
        }

        [XmlIgnore]
        public string Name => String.Format(@"{0} {1}", Resources.Msg_AnpDomain_AnpSwitchInterface_DefaultInterfaceName, this.Id + 1);

        [XmlAttribute(AttributeName = "Id")]
        public int Id {
            get => this.id;
            set {
                this.id = value;
                this.OnPropertyChanged(PropertyNameOf.Id);
            }
        }

        [XmlAttribute(AttributeName = "XId")]
        public string XId {
            get => this.xid;
            set {
                this.xid = value;
                this.OnPropertyChanged(PropertyNameOf.XId);
            }
        }

        [XmlAttribute(AttributeName = "QueueMemory")]
        public Int64 QueueMemory {
            get => this.queueMemory;
            set {
                this.queueMemory = value;
                this.OnErrorsChanged(PropertyNameOf.QueueMemory);
                this.OnPropertyChanged(PropertyNameOf.QueueMemory);

                if (this.queueMemory < 0) {
                    this.queueMemory = Math.Abs(this.queueMemory);
                    this.OnPropertyChanged(PropertyNameOf.QueueMemory);
                }
            }
        }


        [XmlAttribute(AttributeName = "QueueMemoryStrategy")]
        public QueueMemoryStrategy QueueMemoryStrategy {
            get => this.queueMemoryStrategy;
            set {
                this.queueMemoryStrategy = value;
                this.OnErrorsChanged(PropertyNameOf.QueueMemory);
                this.OnPropertyChanged(PropertyNameOf.QueueMemoryStrategy);
            }
        }

       
        [XmlElement(ElementName = "PortList")]
        public SerializableCollection<AnpSwitchPort> PortList {
            get => this.portList;
            set {
                this.portList = value;
                this.OnPropertyChanged(nameof(this.PortList));
            }
        }

        [XmlIgnore]
        public Boolean IsExpanded {
            get => this.isExpanded;
            set {
                this.isExpanded = value;
                this.OnPropertyChanged(PropertyNameOf.IsExpanded);
            }
        }

        [XmlIgnore]
        public Boolean IsExpandedLvl1 {
            get => this.isExpandedLvl1;
            set {
                this.isExpandedLvl1 = value;
                this.OnPropertyChanged(PropertyNameOf.IsExpandedLvl1);
            }
        }

        [XmlIgnore]
        public Boolean IsExpandedLvl2 {
            get => this.isExpandedLvl2;
            set {
                this.isExpandedLvl2 = value;
                this.OnPropertyChanged(PropertyNameOf.IsExpandedLvl2);
            }
        }

        [XmlIgnore]
        public Boolean IsSelected {
            get => this.isSelected;
            set {
                this.isSelected = value;
                this.OnPropertyChanged(PropertyNameOf.IsSelected);
            }
        }

        public AnpSwitchInterface Clone(Boolean cloneViewProperties) {
            AnpSwitchInterface clone;
            using (var memoryStream = new MemoryStream()) {
                serializer.Serialize(memoryStream, this);
                memoryStream.Position = 0;

                memoryStream.Seek(0, SeekOrigin.Begin);
                clone = (AnpSwitchInterface)serializer.Deserialize(memoryStream);
            }

            if(cloneViewProperties == false) {
                clone.IsExpanded = false;
                clone.IsExpandedLvl1 = false;
                clone.IsExpandedLvl2 = false;
                clone.IsSelected = false;
            }
            return clone;
        }

        protected override List<string> CheckPropertyForErrors(string propertyName) {

            if (propertyName == PropertyNameOf.QueueMemory) {
                return this.CheckQueueMemoryForErrors();
            }

            return null;
        }

        private List<string> CheckQueueMemoryForErrors() {

            var errorList = new List<string>();

            if (this.QueueMemory == 0) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchInterface_QueueMemoryErrorMsg);
            }

            if (this.PortList.Count > 0 && this.QueueMemory / this.PortList.Count < 3048) {
                errorList.Add(string.Format(Resources.Tooltip_AnpDomain_AnpSwitchInterface_QueueMemoryErrorMsg03, 3048 * this.PortList.Count));
            }

            return errorList;
        }
    }
}
