/*
 * Holds one IO system. Its connected devices are kept both as a list of ids, which goes to XML,
 * and as a list of connector objects plus a controller reference, which do not. After
 * deserialization only the ids are filled, and the object lists remain empty until resolved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.Network
{
    [Serializable]
    [XmlRoot("IoSystem")]
    public class TiaIoSystem
    {
        public TiaIoSystem()
        {
            // Both lists start empty so the id list and the object list can be filled
            // independently without null checks.
            ConnectedIoDevices = new List<TiaIoConnector>();
            ConnectedIoDevicesIds = new List<int>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Number")]
        public int Number { get; set; }

        [XmlAttribute("ConnectedIoDevices")]
        public List<int> ConnectedIoDevicesIds { get; set; }

        [XmlIgnore]
        public TiaIoController IoController { get; set; }

        [XmlIgnore]
        public List<TiaIoConnector> ConnectedIoDevices { get; set; }
    }
}
