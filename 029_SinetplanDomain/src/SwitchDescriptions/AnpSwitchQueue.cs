using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Dorroro.Domain;

using Sinetplan.Domain.Common;
using Sinetplan.Domain.Properties;

namespace Sinetplan.Domain.SwitchDescriptions
{
    [Serializable]
    [GeneratedCode("System.Xml", "4.6.81.0")]
    [DesignerCategory("code")]
    [XmlRoot("Queue", Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    [XmlType(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    public class AnpSwitchQueue : AnpBaseValidationExtended, IViewProperties
    {
        private static XmlSerializer serializer = new XmlSerializer(typeof(AnpSwitchQueue));

        private int queueId;
        private string priorities;
        private uint schedulerPriority;


        private bool isSchedulerPriorityEnabled;
        private bool isExpanded;
        private bool isExpandedLvl1;
        private bool isExpandedLvl2;
        private bool isSelected;

        [XmlIgnore]
        public string QueueName => $"{Resources.Msg_AnpDomain_AnpSwitchQueue_DefaultQueueName} {this.QueueId}";

        [XmlAttribute(AttributeName = "Id")]
        public int QueueId { get => this.queueId; set { this.queueId = value; this.OnPropertyChanged(PropertyNameOf.QueueId); } }

        [XmlAttribute(AttributeName = "Priorities")]
        public string Priorities {
            get => this.priorities;
            set {
                var newValue = value;
                if (newValue.StartsWith(",")) {
                    newValue = newValue.Remove(0, 1);
                }

                if (newValue.EndsWith(",")) {
                    newValue = newValue.Remove(newValue.Length - 1, 1);
                }

                this.priorities = newValue;
                this.OnPropertyChanged(PropertyNameOf.Priorities);
            }
        }

        [XmlAttribute(AttributeName = "SchedulerPriority")]
        public uint SchedulerPriority {
            get => this.schedulerPriority;
            set {
                this.schedulerPriority = value;
                this.OnPropertyChanged(PropertyNameOf.SchedulerPriority);


                this.OnErrorsChanged(PropertyNameOf.SchedulerPriority);
                

                this.ForceValidationOnOtherQueuesInPort();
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

        [XmlIgnore]
        public AnpSwitchPort Port { get; set; }

        public void ForceValidation() {
            this.OnErrorsChanged(PropertyNameOf.SchedulerPriority);
        }

        public AnpSwitchQueue Clone(bool cloneViewProperties) {
            AnpSwitchQueue clone;
            using (var memoryStream = new MemoryStream()) {
                serializer.Serialize(memoryStream, this);
                memoryStream.Position = 0;

                memoryStream.Seek(0, SeekOrigin.Begin);
                clone = (AnpSwitchQueue)serializer.Deserialize(memoryStream);
            }

            if (cloneViewProperties == false) {
                clone.IsExpanded = false;
                clone.IsExpandedLvl1 = false;
                clone.IsExpandedLvl2 = false;
                clone.IsSelected = false;
            }
            return clone;
        }

        private void ForceValidationOnOtherQueuesInPort() {

                if (this.Port != null) { 

                    foreach (var queue in this.Port.QueueList.Where(q => q != this)) {
                        queue.ForceValidation();
                    }
                }
        }

        protected override List<string> CheckPropertyForErrors(string propertyName) {

            switch (propertyName) {
                case PropertyNameOf.SchedulerPriority:
                    return this.CheckSchedulerPriorityForErrors();
                case PropertyNameOf.Priorities:
                    return this.CheckPrioritiesForErrors();
                default:
                    return null;
            }
        }

        private List<string> CheckPrioritiesForErrors() {
            var errorList = new List<string>();

            if (this.Port == null) {
                return errorList;
            }

            if (string.IsNullOrEmpty(this.Priorities)) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchQueue_SchedulerPrioErrorMsg);
            }

            return errorList;
        }

        private List<string> CheckSchedulerPriorityForErrors() {
            var errorList = new List<string>();

            if (this.Port == null) {
                return errorList;
            }

            if (this.Port.Scheduler == SchedulerStrategy.WeightedRoundRobin && this.SchedulerPriority == 0) {
                errorList.Add(Resources.Tooltip_AnpDomain_AnpSwitchQueue_WeightErrorMsg);
            }

            if (this.Port.Scheduler == SchedulerStrategy.StrictPriority &&  this.Port.QueueList.Any(q => q != this && q.SchedulerPriority == this.SchedulerPriority)) {
                errorList.Add(string.Format(Resources.Tooltip_AnpDomain_AnpSwitchQueue_SameSchedulerPrioErrorMsg, this.SchedulerPriority));
            }

            return errorList;
        }
    }
}
