using Sinetplan.Domain.Common;
using Dorroro.Utilities.SerializableCollections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// Internal port of the Asic 
    /// </summary>
    public class AnpInternalPort : AnpBase, IAnpInternalPort
    {
        private int id;
        private double latency;
        /// <summary>
        /// Most port fields are XmlIgnore; UserSpecifiedRate is the only one written as an
        /// attribute, so only it survives an XML round trip.
        /// </summary>
        private SchedulerStrategy scheduler; 
        private int partnerAsicId;
        private int internalPartnerPortId;
        private SerializableCollection<IAnpQueue> queueList;
        private SerializableCollection<IAnpSupportedRate> supportedRates;
        private string schedulerConfiguration;
        private int portId;
        private double rate;
        private SerializableCollection<AnpServicedFlow> servicedFlows;
        private IAnpUtilization utilization;
        private bool hasUserSpecifiedRate;
        private double userSpecifiedRate;

        /// <summary>
        /// Internal port of the Asic 
        /// </summary>
        public AnpInternalPort()
        {
            QueueList = new SerializableCollection<IAnpQueue>();
            ServicedFlows = new SerializableCollection<AnpServicedFlow>();
            SupportedRates = new SerializableCollection<IAnpSupportedRate>();
            // All collections and the utilization object start non-null so views can bind and
            // calculations can iterate without null checks.
            Utilization = new AnpUtilization();
        }

        /// <summary>
        /// Gets or Sets the Internal Port Id
        /// </summary>
        [XmlIgnore]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or Sets the Port Id
        /// </summary>
        [XmlIgnore]
        public int PortId
        {
            get { return portId; }
            set
            {
                portId = value;
                OnPropertyChanged("PortId");
            }
        }

        /// <summary>
        /// Gets or Sets the Latency 
        /// </summary>
        [XmlIgnore]
        public double Latency
        {
            get { return latency; }
            set
            {
                latency = value;
                OnPropertyChanged("Latency");
            }
        }

        /// <summary>
        /// Gets or Sets the Supported Rates
        /// </summary>
        [XmlIgnore]
        public SerializableCollection<IAnpSupportedRate> SupportedRates
        {
            get { return supportedRates; }
            set
            {
                supportedRates = value;
                OnPropertyChanged("SupportedRates");
            }
        }

        /// <summary>
        /// Gets or Sets the Rate 
        /// </summary>
        [XmlIgnore]
        public double Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                OnPropertyChanged("Rate");
            }
        }

        /// <summary>
        /// Gets or Sets the HasUserSpecifiedRate 
        /// </summary>
        [XmlIgnore]
        public bool HasUserSpecifiedRate
        {
            get { return hasUserSpecifiedRate; }
            set
            {
                hasUserSpecifiedRate = value;
                // Turning the flag off resets the rate to 0; the rate setter then leaves the flag
                // alone because 0 does not set it back.
                if (!hasUserSpecifiedRate) UserSpecifiedRate = 0;
                OnPropertyChanged("HasUserSpecifiedRate");
            }
        }

        /// <summary>
        /// Gets or Sets the UserSpecifiedRate 
        /// </summary> 
        [XmlAttribute(AttributeName = "UserSpecifiedRate")]
        public double UserSpecifiedRate
        {
            get { return userSpecifiedRate; }
            set
            {
                userSpecifiedRate = value;
                // A nonzero rate switches the flag on, so reading UserSpecifiedRate from XML
                // restores HasUserSpecifiedRate as well. A rate of 0 leaves the flag unchanged, so
                // it can stay true with a zero rate.
                if (userSpecifiedRate != 0) HasUserSpecifiedRate = true;
                OnPropertyChanged("UserSpecifiedRate");
            }
        }

        /// <summary>
        /// Gets the user specified rate as AnpSupportedRate 
        /// </summary> 
        [XmlIgnore]
        public IAnpSupportedRate UserSpecifiedRateParsed
        {
            // Builds a new object on every read, so callers compare by RateInMbits, not by
            // reference; with no user rate it carries 0.
            get { return new AnpSupportedRate(this.UserSpecifiedRate); }
        }

        /// <summary>
        /// Gets or Sets the Scheduler Strategy
        /// </summary>
        [XmlIgnore]
        public SchedulerStrategy Scheduler
        {
            get { return scheduler; }
            set
            {
                scheduler = value;
                OnPropertyChanged("Scheduler");
            }
        }

        /// <summary>
        /// Gets or Sets the Partner Asic Id
        /// </summary>
        [XmlIgnore]
        public int PartnerAsicId
        {
            get { return partnerAsicId; }
            set
            {
                partnerAsicId = value;
                OnPropertyChanged("PartnerAsicId"); 
            }
        }

        /// <summary>
        /// Gets or Sets the Internal Partner Port Id
        /// </summary>
        [XmlIgnore]
        public int InternalPartnerPortId
        {
            get { return internalPartnerPortId; }
            set
            {
                internalPartnerPortId = value;
                OnPropertyChanged("InternalPartnerPortId"); 
            }
        }

        /// <summary>
        /// Gets or Sets the Queue List
        /// </summary>
        [XmlIgnore]
        public SerializableCollection<IAnpQueue> QueueList
        {
            get { return queueList; }
            set
            {
                queueList = value;
                OnPropertyChanged("QueueList"); 
            }
        }

        /// <summary>
        /// Gets or Sets the Scheduler Configuration
        /// </summary>
        [XmlIgnore]
        public string SchedulerConfiguration
        {
            get { return schedulerConfiguration; }
            set
            {
                schedulerConfiguration = value;
                OnPropertyChanged("SchedulerConfiguration"); 
            }
        }

        /// <summary>
        /// Gets or Sets the Utilization 
        /// </summary>
        [XmlIgnore]
        public IAnpUtilization Utilization
        {
            get { return utilization; }
            set
            {
                utilization = value;
                OnPropertyChanged("Utilization");
            }
        }

        /// <summary>
        /// Gets or Sets the Serviced Flows 
        /// </summary>
        [XmlIgnore]
        public SerializableCollection<AnpServicedFlow> ServicedFlows
        {
            get { return servicedFlows; }
            set
            {
                servicedFlows = value;
                OnPropertyChanged("ServicedFlows");
            }
        }
    }
}
