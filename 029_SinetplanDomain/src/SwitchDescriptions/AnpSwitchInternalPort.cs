namespace Sinetplan.Domain.SwitchDescriptions
{
    using Dorroro.Utilities.SerializableCollections;
    using Sinetplan.Domain.Common;
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    [System.Xml.Serialization.XmlRootAttribute("InternalPort", Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    public class AnpSwitchInternalPort : AnpBase
    {
        private int id;
        private double latency;
        private string supportedRates;
        private SchedulerStrategy scheduler;
        private int partnerAsicId;
        private int internalPartnerPortId;
        private SerializableCollection<AnpSwitchQueue> queueList;
        private bool hasUserSpecifiedRate;
        private double userSpecifiedRate;

        public AnpSwitchInternalPort()
        {
            QueueList = new SerializableCollection<AnpSwitchQueue>();
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Id")]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Latency")]
        public double Latency
        {
            get
            {
                return this.latency;
            }
            set
            {
                this.latency = value;
                this.OnPropertyChanged("Latency");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "SupportedRates")]
        public string SupportedRates
        {
            get
            {
                return this.supportedRates;
            }
            set
            {
                this.supportedRates = value;
                this.OnPropertyChanged("SupportedRates");
                this.OnPropertyChanged("SupportedRates");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public SerializableCollection<Domain.Network.IAnpSupportedRate> SupportedRatesParsed
        {
            get
            {
                return AnpEnumParser.ParseSupportedRates(SupportedRates);
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasUserSpecifiedRate
        {
            get
            {
                return hasUserSpecifiedRate;
            }
            set
            {
                hasUserSpecifiedRate = value;

                if (!hasUserSpecifiedRate)
                {
                    UserSpecifiedRate = 0;
                }

                OnPropertyChanged("HasUserSpecifiedRate");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "UserSpecifiedRate")]
        public double UserSpecifiedRate
        {
            get
            {
                return userSpecifiedRate;
            }
            set
            {
                userSpecifiedRate = value;

                if (userSpecifiedRate != 0)
                {
                    HasUserSpecifiedRate = true;
                }

                OnPropertyChanged("UserSpecifiedRate");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Domain.Network.IAnpSupportedRate UserSpecifiedRateParsed
        {
            get
            {
                return new Domain.Network.AnpSupportedRate(UserSpecifiedRate);
            }
        }

        public bool ShouldSerializeUserSpecifiedRate()
        {
            return HasUserSpecifiedRate;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Scheduler")]
        public SchedulerStrategy Scheduler
        {
            get
            {
                return this.scheduler;
            }
            set
            {
                this.scheduler = value;
                this.OnPropertyChanged("Scheduler");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "PartnerAsicId")]
        public int PartnerAsicId
        {
            get
            {
                return this.partnerAsicId;
            }
            set
            {
                this.partnerAsicId = value;
                this.OnPropertyChanged("PartnerAsicId");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "InternalPartnerPortId")]
        public int InternalPartnerPortId
        {
            get
            {
                return internalPartnerPortId;
            }
            set
            {
                internalPartnerPortId = value;
                OnPropertyChanged("InternalPartnerPortId");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "QueueList")]
        public SerializableCollection<AnpSwitchQueue> QueueList
        {
            get
            {
                return queueList;
            }
            set
            {
                queueList = value;
                OnPropertyChanged("QueueList");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string SchedulerConfiguration
        {
            get
            {
                string configuration = string.Empty;

                foreach (AnpSwitchQueue queue in QueueList)
                {
                    configuration += queue.SchedulerPriority + ",";
                }

                if (configuration.Length > 0)
                {
                    configuration = configuration.Remove(configuration.Length - 1);
                }

                return configuration;
            }
        }
    }
}
