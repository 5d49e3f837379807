/*
 * Represents one output queue of a port as its number and the priorities mapped to it. Each setter
 * raises PropertyChanged, and QueueId is written as the XML attribute named Id.
 */
using System;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Network
{
    [Serializable]
    [XmlRoot(ElementName = "Queue")]
    public class AnpQueue : AnpBase, IAnpQueue
    {
        [XmlAttribute(AttributeName = "Id")]
        public int QueueId
        {
            get { return queueId; }
            set
            {
                queueId = value;
                OnPropertyChanged("QueueId");
            }
        }

        /// <summary>
        /// The priorities are kept as a single string, and its format is not checked here.
        /// </summary>
        [XmlAttribute(AttributeName = "Priorities")]
        public string Priorities
        {
            get { return priorities; }
            set
            {
                priorities = value;
                OnPropertyChanged("Priorities");
            }
        }

        #region Private Declarations

        private int queueId;
        private string priorities;

        #endregion
    }
}
