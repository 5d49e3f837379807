/*
 * Holds the results computed for one port: delay bound, backlog bound, queue memory utilization
 * and sustainable transmit utilization, each with a matching Rt value for high-priority traffic,
 * plus four level ratings and four visibility flags. Every setter raises OnPropertyChanged so
 * bound views refresh. All properties carry XmlIgnore, so none of these values is written to XML
 * and a loaded object starts with default values. AnpInternalPort creates one instance in its
 * constructor, and Clear returns it to zero, Low and hidden.
 */
using Sinetplan.Domain.Common;
using Dorroro.Domain;
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// Utilization data on the port. 
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Utilization")]
    public class AnpUtilization : AnpBase, IAnpUtilization
    { 
        /// <summary>
        /// These four hold figures for all traffic; the fields with the rt prefix below hold the
        /// same measures for high-priority traffic.
        /// </summary>
        private double delayBound;
        private double backlogBound;
        private double queueMemoryUtilization;
        private double sustainableTxUtilization;
        private double rtDelayBound;
        private double rtBacklogBound;
        private double rtQueueMemoryUtilization;
        private double rtSustainableTxUtilization;
        /// <summary>
        /// Each level rating goes with one utilization value, queue with queue memory and
        /// sustainable Tx with sustainable Tx, in a normal and an Rt form; nothing in this class
        /// derives a level from its number, so callers set both.
        /// </summary>
        private UtilizationLevel queueUtilizationLevel;
        private UtilizationLevel rtQueueUtilizationLevel;
        private UtilizationLevel sustainableTxUtilizationLevel;
        private UtilizationLevel rtSustainableTxUtilizationLevel;
        /// <summary>
        /// Display switches for the four level groups; nothing here ties them to whether values
        /// exist, so they change only when set directly or by Clear.
        /// </summary>
        bool isQueueVisible;
        bool isRtQueueVisible;
        bool isSustainableTxVisible;
        bool isRtSustainableTxVisible;

        /// <summary>
        /// Like every setter in this class, it raises the notification on each assignment, even
        /// when the value does not change.
        /// </summary>
        [XmlIgnore]
        public bool IsQueueVisible
        {
            get { return isQueueVisible; }
            set { isQueueVisible = value; OnPropertyChanged("IsQueueVisible"); }
        }

        [XmlIgnore]
        public bool IsRtQueueVisible
        {
            get { return isRtQueueVisible; }
            set { isRtQueueVisible = value; OnPropertyChanged("IsRtQueueVisible"); }
        }

        [XmlIgnore]
        public bool IsSustainableTxVisible
        {
            get { return isSustainableTxVisible; }
            set { isSustainableTxVisible = value; OnPropertyChanged("IsSustainableTxVisible"); }
        }

        [XmlIgnore]
        public bool IsRtSustainableTxVisible
        {
            get { return isRtSustainableTxVisible; }
            set { isRtSustainableTxVisible = value; OnPropertyChanged("IsRtSustainableTxVisible"); }
        }

        /// <summary>
        /// Gets or Sets the Delay Bound
        /// </summary>
        [XmlIgnore]
        public double DelayBound
        {
            get { return delayBound; }
            set
            {
                delayBound = value;
                OnPropertyChanged("DelayBound");
            }
        }

        /// <summary>
        /// Gets or Sets the Backlog Bound
        /// </summary>
        [XmlIgnore]
        public double BacklogBound
        {
            get { return backlogBound; }
            set
            {
                backlogBound = value;
                OnPropertyChanged("BacklogBound");
            }
        }

        /// <summary>
        /// Gets or Sets Queue Memory Utilization as a percentage
        /// </summary>
        [XmlIgnore]
        public double QueueMemoryUtilization
        {
            // The percentage is stored as given; this setter does not clamp it to the range 0 to
            // 100.
            get { return queueMemoryUtilization; }
            set
            {
                queueMemoryUtilization = value;
                OnPropertyChanged("QueueMemoryUtilization");
            }
        }

        /// <summary>
        /// Gets or Sets the Sustainable Tx Utilization
        /// </summary>
        [XmlIgnore]
        public double SustainableTxUtilization
        {
            get { return sustainableTxUtilization; }
            set
            {
                sustainableTxUtilization = value;
                OnPropertyChanged("SustainableTxUtilization");
            }
        }

        /// <summary>
        /// Gets or Sets the Delay Bound for high priority traffic
        /// </summary>
        [XmlIgnore]
        public double RtDelayBound
        {
            // Rt values are separate fields, and nothing here keeps them at or below the matching
            // all-traffic values.
            get { return rtDelayBound; }
            set
            {
                rtDelayBound = value;
                OnPropertyChanged("RtDelayBound");
            }
        }

        /// <summary>
        /// Gets or Sets the Backlog of high priority traffic 
        /// </summary>
        [XmlIgnore]
        public double RtBacklogBound
        {
            get { return rtBacklogBound; }
            set
            {
                rtBacklogBound = value;
                OnPropertyChanged("RtBacklogBound");
            }
        }

        /// <summary>
        /// Gets or Sets Queue Memory Utilization as a percentage
        /// </summary>
        [XmlIgnore]
        public double RtQueueMemoryUtilization
        {
            get { return rtQueueMemoryUtilization; }
            set
            {
                rtQueueMemoryUtilization = value;
                OnPropertyChanged("RtQueueMemoryUtilization");
            }
        }

        /// <summary>
        /// Gets or Sets the Sustainable Tx Utilization of high priority traffic
        /// </summary>
        [XmlIgnore]
        public double RtSustainableTxUtilization
        {
            get { return rtSustainableTxUtilization; }
            set
            {
                rtSustainableTxUtilization = value;
                OnPropertyChanged("RtSustainableTxUtilization");
            }
        }

        /// <summary>
        /// Gets or Sets the Utilization Level
        /// </summary>
        [XmlIgnore]
        public UtilizationLevel QueueUtilizationLevel
        {
            // Setting a level leaves the visibility flags untouched, and setting a flag leaves the
            // levels untouched.
            get { return queueUtilizationLevel; }
            set
            {
                queueUtilizationLevel = value;
                OnPropertyChanged("QueueUtilizationLevel");
            }
        }

        /// <summary>
        /// Gets or Sets the Utilization Level
        /// </summary>
        [XmlIgnore]
        public UtilizationLevel RtQueueUtilizationLevel
        {
            get { return rtQueueUtilizationLevel; }
            set
            {
                rtQueueUtilizationLevel = value;
                OnPropertyChanged("RtQueueUtilizationLevel");
            }
        }

        /// <summary>
        /// Gets or Sets the Utilization Level
        /// </summary>
        [XmlIgnore]
        public UtilizationLevel SustainableTxUtilizationLevel
        {
            get { return sustainableTxUtilizationLevel; }
            set
            {
                sustainableTxUtilizationLevel = value;
                OnPropertyChanged("SustainableTxUtilizationLevel");
            }
        }

        /// <summary>
        /// Gets or Sets the Utilization Level
        /// </summary>
        [XmlIgnore]
        public UtilizationLevel RtSustainableTxUtilizationLevel
        {
            get { return rtSustainableTxUtilizationLevel; }
            set
            {
                rtSustainableTxUtilizationLevel = value;
                OnPropertyChanged("RtSustainableTxUtilizationLevel");
            }
        }

        /// <summary>
        /// Resets all sixteen properties through their setters, so listeners get sixteen change
        /// notifications, one per property, in the order below; levels are set to Low and every
        /// visibility flag ends false.
        /// </summary>
        public void Clear()
        {

            // Numbers are cleared first, then levels, then visibility, so a listener that reacts
            // to a visibility change already sees the cleared values.
            DelayBound = 0;
            BacklogBound = 0;
            QueueMemoryUtilization = 0;
            SustainableTxUtilization = 0;
            RtDelayBound = 0;
            RtBacklogBound = 0;
            RtQueueMemoryUtilization = 0; 
            RtSustainableTxUtilization = 0;
            QueueUtilizationLevel = UtilizationLevel.Low;
            RtQueueUtilizationLevel = UtilizationLevel.Low;
            SustainableTxUtilizationLevel = UtilizationLevel.Low;
            RtSustainableTxUtilizationLevel = UtilizationLevel.Low;
            IsQueueVisible = false;
            IsRtQueueVisible = false;
            IsSustainableTxVisible = false;
            IsRtSustainableTxVisible = false;
        }
    }
}
