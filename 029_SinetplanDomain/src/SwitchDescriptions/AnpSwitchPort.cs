using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;

using Sinetplan.Domain.Common;
using Sinetplan.Domain.Network;
using Sinetplan.Domain.Properties;

namespace Sinetplan.Domain.SwitchDescriptions {
    [Serializable]
    [GeneratedCode("System.Xml", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlRoot("Port", Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    [XmlType(Namespace="http://siemens.com/DeviceDescriptionSchema")]
    public class AnpSwitchPort : AnpBaseValidationExtended, IAnpSwitchPort, INotifyPropertyChanged, IViewProperties {

        public static double MaxUserSpecificRate = 100000;
        private static XmlSerializer serializer = new XmlSerializer(typeof(AnpSwitchPort));

        private SnpPortType portType;
        private Int32 portId;
        private string schedulerConfiguration;
        private SchedulerStrategy scheduler;
        private Double latency;
        private SerializableCollection<AnpSwitchQueue> queueList;
        private Boolean isBusAdapter;
        private string supportedRatesStr;
        private Boolean isExpanded;
        private Boolean isExpandedLvl1;
        private Boolean isExpandedLvl2;
        private Boolean isSelected;
        private double userSpecifiedRate;
        private bool hasUserSpecifiedRate;
        private bool isActivated;

        public AnpSwitchPort() {
            // necessary on deserialization
            this.QueueList = new SerializableCollection<AnpSwitchQueue>();
            WeakEventManager<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.AddHandler(
                this.QueueList,
                nameof(System.Collections.Specialized.INotifyCollectionChanged.CollectionChanged),
                this.QueueListOnCollectionChanged);
        }

        [XmlIgnore]
        public AnpSwitchInterface Interface { get; set; }

        [XmlIgnore]
        public string PortName => $"{Resources.Msg_AnpDomain_AnpSwitchPort_DefaultPortName} {this.PortId + 1}";

        [XmlAttribute(AttributeName ="Id")]
        public Int32 PortId {
            get => this.portId;
            set {
                this.portId = value;
                this.OnPropertyChanged(PropertyNameOf.PortId);
            }
        }

        [XmlIgnore]
        public bool IsActivated {
            get { return isActivated; }
            set {
                isActivated = value;
                OnPropertyChanged(PropertyNameOf.IsActivated);
            }
        }
        
        [XmlAttribute(AttributeName = "PortType")]
        public SnpPortType PortType {
            get => this.portType;
            set {
                this.portType = value;
                this.OnPropertyChanged(PropertyNameOf.PortType);
            }
        }

        [XmlAttribute(AttributeName = "IsBusAdapter")]
        public Boolean IsBusAdapter {
            get => this.isBusAdapter;
            set {
                this.isBusAdapter = value;
                this.OnPropertyChanged(PropertyNameOf.IsBusAdapter);
            }
        }

        [XmlIgnore]
        public string SchedulerConfiguration {
            get {
                var schedulerConfig = string.Empty;
                foreach (var queue in this.QueueList) {
                    schedulerConfig += queue.SchedulerPriority + ",";

                }

                if (schedulerConfig.Length > 0) {
                    schedulerConfig = schedulerConfig.Remove(schedulerConfig.Length - 1);
                }

                return schedulerConfig;
            }
        }


        [XmlAttribute(AttributeName = "Scheduler")]
        public SchedulerStrategy Scheduler {
            get => this.scheduler;
            set {
                this.scheduler = value;

                foreach (var queue in this.QueueList) {
                    if(this.scheduler == SchedulerStrategy.FIFO) {
                        queue.SchedulerPriority = 0;
                    }
                    queue.ForceValidation();
                }


                this.OnPropertyChanged(PropertyNameOf.Scheduler);
            }
        }

        [XmlAttribute(AttributeName = "SupportedRates")]
        public string SupportedRates {
            get => this.supportedRatesStr;
            set {
                this.supportedRatesStr = value;
                this.OnErrorsChanged(PropertyNameOf.SupportedRates);
                this.OnPropertyChanged(PropertyNameOf.SupportedRates);
                this.OnPropertyChanged(PropertyNameOf.SupportedRatesParsed);
            }
        }

        [XmlIgnore]
        public SerializableCollection<IAnpSupportedRate> SupportedRatesParsed =>
                    AnpEnumParser.ParseSupportedRates(this.SupportedRates);

        [XmlIgnore]
        public bool HasUserSpecifiedRate {
            get => this.hasUserSpecifiedRate;
            set {
                this.hasUserSpecifiedRate = value;

                if(this.hasUserSpecifiedRate == false) {
                    this.UserSpecifiedRate = 0;
                }
                this.OnErrorsChanged(PropertyNameOf.UserSpecifiedRate);
                this.OnPropertyChanged(PropertyNameOf.HasUserSpecifiedRate);
            }
        }

        [XmlAttribute(AttributeName = "UserSpecifiedRate")]
        public Double UserSpecifiedRate {
            get => this.userSpecifiedRate;
            set {
                this.userSpecifiedRate = value;
                if (this.userSpecifiedRate != 0) {
                    HasUserSpecifiedRate = true;
                }
                this.OnErrorsChanged(PropertyNameOf.UserSpecifiedRate);
                this.OnPropertyChanged(PropertyNameOf.UserSpecifiedRate);
            }
        }

        [XmlIgnore]
        public IAnpSupportedRate UserSpecifiedRateParsed => new AnpSupportedRate(this.UserSpecifiedRate);

        public bool ShouldSerializeUserSpecifiedRate()
        {
            return this.HasUserSpecifiedRate;
        }

        [XmlAttribute(AttributeName = "Latency")]
        public Double Latency {
            get => this.latency;
            set {
                this.latency = value;
                this.OnPropertyChanged(PropertyNameOf.Latency);

                if (latency < 0) {
                    latency = Math.Abs(latency);
                    this.OnPropertyChanged(PropertyNameOf.Latency);
                }
                
                this.OnErrorsChanged(PropertyNameOf.Latency);
            }
        }

        [XmlElement(ElementName = "QueueList")]
        public SerializableCollection<AnpSwitchQueue> QueueList {
            get => this.queueList;
            set {
                this.queueList = value;
                this.OnPropertyChanged(nameof(this.QueueList));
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

        private void QueueOnPropertyChanged(object sender, PropertyChangedEventArgs args) {

            var queue = sender as AnpSwitchQueue;
            if (queue == null) {
                return;
            }

            if (args.PropertyName == PropertyNameOf.Priorities && !string.IsNullOrEmpty(queue.Priorities) ) {

                var prios = queue.Priorities.Split(',');
                for (var i = 0; i < prios.Length; i++) {
                    var prio = prios[i];

                    var otherQueue = this.QueueList.FirstOrDefault(q => q.Priorities.Split(',').Contains(prio) && !q.Equals(queue));

                    if (otherQueue != null) {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                            otherQueue,
                            nameof(INotifyPropertyChanged.PropertyChanged),
                            this.QueueOnPropertyChanged);

                        otherQueue.Priorities = string.Join(",", otherQueue.Priorities.Split(',').Where(p => p != prio));

                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                            otherQueue,
                            nameof(INotifyPropertyChanged.PropertyChanged),
                            this.QueueOnPropertyChanged);
                    }
                }

                if (queue != this.QueueList.First()) {

                    for (var i = 0; i <= 7; i++) {

                        var prio = i.ToString();
                        if (!this.QueueList.Any(q => q.Priorities.Split(',').Contains(prio))) {

                            var defaultQueue = this.QueueList.First();

                            var ps = defaultQueue.Priorities.Split(',').ToList();
                            ps.Add(prio);
                            ps.Sort();

                            var preloadPrios = ps.Aggregate((txt, next) => $"{txt},{next}");

                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                                defaultQueue,
                                nameof(INotifyPropertyChanged.PropertyChanged),
                                this.QueueOnPropertyChanged);

                            defaultQueue.Priorities = preloadPrios;

                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                                defaultQueue,
                                nameof(INotifyPropertyChanged.PropertyChanged),
                                this.QueueOnPropertyChanged);
                        }
                    }
                }
            }

        }

        private void QueueListOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) {
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) {
                var newQueue = args.NewItems[0] as AnpSwitchQueue;

                if (newQueue == null) {
                    return;
                }

                var priorities = newQueue.Priorities.Split(',');
                for (var i = 0; i < priorities.Length; i++) {

                    if (this.QueueList.Any(q => q.Priorities.Contains(priorities[i]) && !q.Equals(newQueue))) {
                        newQueue.Priorities = string.Join(",", newQueue.Priorities.Split(',').Where(p => p != priorities[i]));
                    }
                }


                if (this.Scheduler == SchedulerStrategy.WeightedRoundRobin && newQueue.SchedulerPriority == 0) {
                    newQueue.SchedulerPriority = 1;
                }

                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                    newQueue,
                    nameof(INotifyPropertyChanged.PropertyChanged),
                    this.QueueOnPropertyChanged);
            }

            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove) {
                var removedQueue = args.OldItems[0] as AnpSwitchQueue;

                if(removedQueue == null) {
                    return;
                }

                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(
                    removedQueue,
                    nameof(INotifyPropertyChanged.PropertyChanged),
                    this.QueueOnPropertyChanged);
            } 
        }

        public AnpSwitchPort Clone(Boolean cloneViewProperties) {
            AnpSwitchPort clone;
            using (var memoryStream = new MemoryStream()) {
                serializer.Serialize(memoryStream, this);
                memoryStream.Position = 0;

                memoryStream.Seek(0, SeekOrigin.Begin);
                clone = (AnpSwitchPort) serializer.Deserialize(memoryStream);
            }

            if (cloneViewProperties == false) {
                clone.IsExpanded = false;
                clone.IsExpandedLvl1 = false;
                clone.IsExpandedLvl2 = false;
                clone.IsSelected = false;
            }

            return clone;
        }

        protected override List<string> CheckPropertyForErrors(string propertyName) {

            switch (propertyName) {
                case PropertyNameOf.SupportedRates:
                    return this.CheckSupportedRatesForError();
                case PropertyNameOf.Latency:
                    return this.CheckLatencyForError();
                case PropertyNameOf.UserSpecifiedRate:
                    return this.CheckUserSpecifiedRateForError();
                default:
                    return null;
            }
        }

        private List<string> CheckLatencyForError() {

            var errorList = new List<string>();

            if (this.Latency <= 0) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchPort_LatencyErrorMsg);
            }

            return errorList;
        }

        private List<string> CheckUserSpecifiedRateForError() {

            var errorList = new List<string>();

            if (this.HasUserSpecifiedRate && this.UserSpecifiedRate <= 0) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchPort_RateErrorMsg02);
            }

            if (this.HasUserSpecifiedRate && this.UserSpecifiedRate > MaxUserSpecificRate) {
                var str = string.Format(Resources.Tooltip_AnpDomain_AnpSwitchPort_RateErrorMsg03, MaxUserSpecificRate);
                errorList.Add(str);
            }

            return errorList;
        }

        private List<string> CheckSupportedRatesForError() {

            var errorList = new List<string>();

            if (string.IsNullOrEmpty(this.SupportedRates) && !this.HasUserSpecifiedRate) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchPort_RateErrorMsg);
            }

            return errorList;
        }
    }
}
