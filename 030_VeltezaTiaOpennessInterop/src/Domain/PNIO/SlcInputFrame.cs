/*
 * Holds one input frame record as a flat set of attributes. The record is identified by StationNo,
 * SlotNo, SubSlotNo and FrameID. Most values are ints: a missing attribute reads as 0, and
 * non-numeric text makes deserialization fail. Three values, the supported send clock factors and
 * the two SuppRR lists, are plain strings. They are kept exactly as read, since this class does no
 * parsing.
 */
using System;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    [Serializable]
    [XmlRoot("Frame")]
    public class SlcInputFrame
    {
        [XmlAttribute("SupportedSendClockFactors")]
        public string SupportedSendClockFactors { get; set; }

        [XmlAttribute("IoSyncRole")]
        public int IoSyncRole { get; set; }

        [XmlAttribute("SendClockFactor")]
        public int SendClockFactor { get; set; }

        [XmlAttribute("MinAutomaticUnsyncUpdateTime")]
        public int MinAutomaticUnsyncUpdateTime { get; set; }

        [XmlAttribute("ProxyNumber")]
        public int ProxyNumber { get; set; }

        [XmlAttribute("FixedPhaseNumber")]
        public int FixedPhaseNumber { get; set; }

        [XmlAttribute("FrameMultiplier")]
        public int FrameMultiplier { get; set; }

        [XmlAttribute("HasUsingData")]
        public int HasUsingData { get; set; }

        [XmlAttribute("UpdateTimeMode")]
        public int UpdateTimeMode { get; set; }

        /// <summary>
        /// XML names are case-sensitive. Because of this, the attributes must be spelled
        /// SuppRRNonPow and SuppRRPow, not the property spelling.
        /// </summary>
        [XmlAttribute("SuppRRNonPow")]
        public string SuppRrNonPow { get; set; }

        [XmlAttribute("SuppRRPow")]
        public string SuppRrPow { get; set; }

        [XmlAttribute("FrameClass")]
        public int FrameClass { get; set; }

        /// <summary>
        /// The attribute is spelled MinFrameIntervall and must appear that way in the XML.
        /// </summary>
        [XmlAttribute("MinFrameIntervall")]
        public int MinFrameIntervall { get; set; }

        [XmlAttribute("ReductionGranularity")]
        public int ReductionGranularity { get; set; }

        [XmlAttribute("DeviceLocalReductionRatio")]
        public int DeviceLocalReductionRatio { get; set; }

        [XmlAttribute("FrameLength")]
        public int FrameLength { get; set; }

        [XmlAttribute("FrameDirection")]
        public int FrameDirection { get; set; }

        [XmlAttribute("FrameType")]
        public int FrameType { get; set; }

        [XmlAttribute("SubSlotNo")]
        public int SubSlotNo { get; set; }

        [XmlAttribute("SlotNo")]
        public int SlotNo { get; set; }

        [XmlAttribute("StationNo")]
        public int StationNo { get; set; }

        /// <summary>
        /// The attribute is FrameID, with a capital D, while the property is FrameId.
        /// </summary>
        [XmlAttribute("FrameID")]
        public int FrameId { get; set; }
    }
}
