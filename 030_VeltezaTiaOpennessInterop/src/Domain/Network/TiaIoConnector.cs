/*
 * Holds an interface's role as an IO device. The system it joins is kept twice: as an id that goes
 * to XML and as an object reference that does not. After reading, only the id is set, so the
 * reference must be resolved separately.
 */
using System;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Interfaces;
using System.Xml.Serialization;

namespace Velteza.Tia.Openness.Interop.Domain.Network
{
    [Serializable]
    [XmlRoot("IoConnector")]
    public class TiaIoConnector
    {
        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("PnDeviceNumber")]
        public int PnDeviceNumber { get; set; }

        [XmlAttribute("ConnectedToIoSystem")]
        public int ConnectedToIoSystemId { get; set; }

        [XmlIgnore]
        public TiaIoSystem ConnectedToIoSystem { get; set; }

        [XmlIgnore]
        public TiaInterface Parent { get; set; }
    }
}
