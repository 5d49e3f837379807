/*
 * XML-serializable service request id: the raw byte Value, one boolean flag per known service, and
 * two more for reserved and manufacturer-specific ids. Only Value and Name are written, both as
 * attributes, and Name is computed from the flags on every read. ServiceRequestIds.AddRange sets
 * the flags from the byte, and ServiceRequestIdExtensions.GetName gives a localized counterpart of
 * Name.
 */
using System;
using System.Xml.Serialization;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.ProfiEnergy
{
    [Serializable]
    [XmlRoot("ServiceRequestId")]
    [XmlType(TypeName = "PeServiceRequestId")]
    public class PeServiceRequestId : IScannerPeServiceRequestId
    {
        [XmlAttribute("Value")]
        public byte Value { get; set; }

        /// <summary>
        /// XmlSerializer writes a public property only when it also has a setter, so the empty
        /// setter lets Name appear in the output; a Name read back from XML is discarded.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return this.GetXmlName();
            }
            set
            {
            }
        }

        /// <summary>
        /// None of the flags is stored in XML, so a deserialized instance has them all false, and
        /// its Name is empty until they are set again.
        /// </summary>
        [XmlIgnore]
        public bool IsStartPause { get; set; }

        [XmlIgnore]
        public bool IsEndPause { get; set; }

        [XmlIgnore]
        public bool IsQueryModes { get; set; }

        [XmlIgnore]
        public bool IsPemStatus { get; set; }

        [XmlIgnore]
        public bool IsPeIdentify { get; set; }

        [XmlIgnore]
        public bool IsQueryVersion { get; set; }

        [XmlIgnore]
        public bool IsQueryAttributes { get; set; }

        [XmlIgnore]
        public bool IsQueryMeasurement { get; set; }

        [XmlIgnore]
        public bool IsResetEnergyMeters { get; set; }

        [XmlIgnore]
        public bool IsSetMeters { get; set; }

        [XmlIgnore]
        public bool IsInfoSleepModeWol { get; set; }

        [XmlIgnore]
        public bool IsGoSleepModeWol { get; set; }

        [XmlIgnore]
        public bool IsReserved { get; set; }

        [XmlIgnore]
        public bool IsManufacturerSpecific { get; set; }

        /// <summary>
        /// The first true flag wins. Value:X2 gives two upper-case hex digits, so a
        /// manufacturer-specific Value of 0xD3 yields "Manufacturer Specific 0xD3", and a Value of
        /// 10 shows as 0x0A.
        /// </summary>
        private string GetXmlName()
        {
            if(IsStartPause)
            {
                return "Start Pause";
            }
            else if(IsEndPause)
            {
                return "End Pause";
            }
            else if(IsQueryModes)
            {
                return "Query Modes";
            }
            else if(IsPemStatus)
            {
                return "PEM Status";
            }
            else if(IsPeIdentify)
            {
                return "PE Identify";
            }
            else if(IsQueryVersion)
            {
                return "Query Version";
            }
            else if(IsQueryAttributes)
            {
                return "Query Attributes";
            }
            else if(IsQueryMeasurement)
            {
                return "Query Measurement";
            }
            else if(IsResetEnergyMeters)
            {
                return "Reset Energy Meters";
            }
            else if(IsSetMeters)
            {
                return "Set Meters";
            }
            else if(IsInfoSleepModeWol)
            {
                return "Info Sleep Mode WOL";
            }
            else if(IsGoSleepModeWol)
            {
                return "Go Sleep Mode WOL";
            }
            else if(IsReserved)
            {
                return $"Unknown Service Request 0x{Value:X2}";
            }
            else if(IsManufacturerSpecific)
            {
                return $"Manufacturer Specific 0x{Value:X2}";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
