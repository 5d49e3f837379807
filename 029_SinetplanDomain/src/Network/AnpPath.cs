/*
 * Describes one hop of a flow's route: its position in the path, the device it passes through, and
 * the port and queue used there. Each property raises PropertyChanged on set and is written as an
 * XML attribute of a PathEntry element.
 */
using System;
using System.Xml.Serialization;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Network
{
    [Serializable]
    [XmlRoot(ElementName = "PathEntry")]
    public class AnpPath : AnpBase
    {
        /// <summary>
        /// Index orders the entries within a path; nothing here checks that indexes are unique or
        /// consecutive.
        /// </summary>
        [XmlAttribute(AttributeName = "Index")]
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        [XmlAttribute(AttributeName = "DeviceName")]
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        [XmlAttribute(AttributeName = "PortId")]
        public int PortId
        {
            get { return portId; }
            set
            {
                portId = value;
                OnPropertyChanged("PortId");
            }
        }

        [XmlAttribute(AttributeName = "QueueId")]
        public int QueueId
        {
            get { return queueId; }
            set
            {
                queueId = value;
                OnPropertyChanged("QueueId");
            }
        }

        #region Private Declarations

        private int index;
        private string deviceName;

        private int portId;
        private int queueId;
        #endregion
    }
}
