/*
 * Holds one network interface of a module for XML serialization. It carries naming and addressing
 * attributes, an operating mode and a position, plus three child lists: ports, IO controller roles
 * and IO connector roles. Parent links back up to the owning module but is left out of XML, and
 * the constructor does not set it. After deserialization it is therefore null until other code
 * sets it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Domain.Network;
using Velteza.Tia.Openness.Interop.Enums;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.HW
{
    [Serializable]
    [XmlRoot("Interface")]
    public class TiaInterface
    {
        /// <summary>
        /// The three lists start empty, so a new interface writes empty Ports, IoControllers and
        /// IoConnectors elements rather than leaving them out. Callers can add to them without null
        /// checks.
        /// </summary>
        public TiaInterface()
        {
            IoConnectors = new List<TiaIoConnector>();
            IoControllers = new List<TiaIoController>();
            Ports = new List<TiaPort>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("PnDeviceName")]
        public string PnDeviceName { get; set; }

        [XmlAttribute("IpAddress")]
        public string IpAddress { get; set; }

        [XmlAttribute("Label")]
        public string Label { get; set; }

        [XmlAttribute("Subnet")]
        public string Subnet { get; set; }

        [XmlAttribute("SubnetMask")]
        public string SubnetMask { get; set; }

        /// <summary>
        /// Written as enum member names. Because the enum is marked Flags, a combined value is
        /// written as space-separated names.
        /// </summary>
        [XmlAttribute("OperatingMode")]
        public InterfaceOperatingModeEnum OperatingMode { get; set; }

        [XmlAttribute("PositionNumber")]
        public int PositionNumber { get; set; }

        [XmlArray("Ports")]
        [XmlArrayItem("Port")]
        public List<TiaPort> Ports { get; set; }

        [XmlArray("IoControllers")]
        [XmlArrayItem("IoController")]
        public List<TiaIoController> IoControllers { get; set; }

        [XmlArray("IoConnectors")]
        [XmlArrayItem("IoConnector")]
        public List<TiaIoConnector> IoConnectors { get; set; }

        // non serializable
        [XmlIgnore]
        public TiaModule Parent { get; set; }
    }
}
