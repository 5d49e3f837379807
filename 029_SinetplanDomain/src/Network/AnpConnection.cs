/*
 * Models a link from a port on one device to a port on another: the four-argument constructor
 * cross-links the two ports through RemotePort, and the Id setter copies the connection id into
 * each attached port's ConnectionId. Only Id is written to XML; devices and ports are kept as
 * references, so Clone rebuilds the object through the serializer and then reattaches the same
 * device and port objects. IsSimilar and ContainsPorts compare ports by reference to find
 * overlapping or matching connections.
 */
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
    [System.Serializable]
    [XmlRoot(ElementName = "Connection")]
    public class AnpConnection : AnpBase, IAnpConnection, INetworkElement
    {
        #region Private fields

        /// <summary>
        /// Built once for the type and shared by every Clone call.
        /// </summary>
        private static XmlSerializer serializer = new XmlSerializer(typeof(AnpConnection));
        private IAnpDevice sourceDevice;
        private IAnpPort sourcePort;
        private IAnpDevice destinationDevice;
        private IAnpPort destinationPort;
        private int id;

        #endregion
        
        #region Constructor

        /// <summary>
        /// XmlSerializer needs this parameterless form; it leaves the ports null, so nothing is
        /// cross-linked.
        /// </summary>
        public AnpConnection()
        {

        }

        public AnpConnection(IAnpDevice sourceDevice, IAnpPort sourcePort, IAnpDevice destinationDevice, IAnpPort destinationPort)
        {
            SourceDevice = sourceDevice;
            SourcePort = sourcePort;
            DestinationDevice = destinationDevice;
            DestinationPort = destinationPort;

            // Both ports must be non-null here because each is dereferenced; afterwards, for ports
            // A and B, A.RemotePort is B and B.RemotePort is A.
            SourcePort.RemotePort = DestinationPort;
            DestinationPort.RemotePort = SourcePort;
        }

        #endregion

        #region Public properties
        [XmlAttribute(AttributeName = "Id")]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // The id reaches only ports attached at this moment; assigning a port later does
                // not copy the id into it, so Id should be set after the ports. During XML
                // deserialization Id is read while both ports are still null.
                id = value;
                if (SourcePort != null)
                    SourcePort.ConnectionId = id;
                if (DestinationPort != null)
                    DestinationPort.ConnectionId = id;
                OnPropertyChanged("Id");
            }
        }


        [XmlIgnore]
        public IAnpDevice SourceDevice
        {
            get { return sourceDevice; }
            set
            {
                sourceDevice = value;
                OnPropertyChanged("SourceDevice");
            }
        }

        [XmlIgnore]
        public IAnpPort SourcePort
        {
            get { return sourcePort; }
            set
            {
                sourcePort = value;
                OnPropertyChanged("SourcePort");
            }
        }

        [XmlIgnore]
        public IAnpDevice DestinationDevice
        {
            get { return destinationDevice; }
            set
            {
                destinationDevice = value;
                OnPropertyChanged("DestinationDevice");
            }
        }

        [XmlIgnore]
        public IAnpPort DestinationPort
        {
            get { return destinationPort; }
            set
            {
                destinationPort = value;
                OnPropertyChanged("DestinationPort");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Create a deep copy of the current <see cref="AnpConnection" />
        /// </summary>
        public IAnpConnection Clone()
        {
            IAnpConnection connection;
            using (var xmlStream = new MemoryStream())
            {
                // Clone goes through XML, so only Id comes back; devices and ports are XmlIgnore
                // and are set on the copy below.
                serializer.Serialize(xmlStream, this);
                xmlStream.Position = 0;
                xmlStream.Seek(0, SeekOrigin.Begin);
                connection = (IAnpConnection)serializer.Deserialize(xmlStream);
            }
            // The copy shares these device and port objects with the original instead of getting
            // copies of them.
            connection.SourceDevice = SourceDevice;
            connection.SourcePort = SourcePort;
            connection.DestinationDevice = DestinationDevice;
            connection.DestinationPort = DestinationPort;
            return connection;
        }

        public bool IsSimilar(IAnpConnection connection)
        {
            // True when the other connection shares at least one port with this one, in either
            // direction: this A->B and other C->A give true. The argument must be non-null, and
            // two connections whose ports are all null also count as similar.
            return connection.SourcePort == SourcePort || connection.DestinationPort == SourcePort ||
                   connection.SourcePort == DestinationPort || connection.DestinationPort == DestinationPort;
        }

        public bool ContainsPorts(IAnpPort connectionSourcePort, IAnpPort connectionDestinationPort)
        {
            // True when this connection's two ports are exactly the two given, in either order:
            // for A->B, ContainsPorts(B, A) is true but ContainsPorts(A, C) is false.
            return (connectionSourcePort == SourcePort || connectionDestinationPort == SourcePort) &&
                   (connectionSourcePort == DestinationPort || connectionDestinationPort == DestinationPort);
        }

        public void Clear()
        {
            // Drops the references only; Id, the ports' RemotePort links and their ConnectionId
            // keep their values.
            SourceDevice = null;
            SourcePort = null;
            DestinationDevice = null;
            DestinationPort = null;
        }

        #endregion
    }
}
