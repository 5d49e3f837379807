/*
 * Holds an interface's role as an IO controller. Only PnDeviceNumber and the system id are
 * serialized. The system object and the owning interface are references left out of XML.
 */
using System;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Domain.HW;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.Network
{
    [Serializable]
    [XmlRoot("IoController")]
    public class TiaIoController
    {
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
