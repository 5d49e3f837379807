/*
 * Holds one output frame record: phases, reduction ratios, send clock factor and addressing by
 * station, slot, subslot and FrameID. All values are int attributes, and a missing attribute reads
 * as 0.
 */
using System;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    [Serializable]
    [XmlRoot("Frame")]
    public class SlcOutputFrame
    {
        [XmlAttribute("FrameLength")]
        public int FrameLength { get; set; }

        [XmlAttribute("Sequence")]
        public int Sequence { get; set; }

        [XmlAttribute("ControllerLocalPhase")]
        public int ControllerLocalPhase { get; set; }

        [XmlAttribute("DeviceLocalPhase")]
        public int DeviceLocalPhase { get; set; }

        [XmlAttribute("SendClockFactor")]
        public int SendClockFactor { get; set; }

        [XmlAttribute("ControllerLocalReductionRatio")]
        public int ControllerLocalReductionRatio { get; set; }

        [XmlAttribute("DeviceLocalReductionRatio")]
        public int DeviceLocalReductionRatio { get; set; }

        /// <summary>
        /// An int array written as a single attribute of space-separated integers. For example, {1,
        /// 2, 4} becomes "1 2 4" and is split on whitespace when read back. A null array leaves the
        /// attribute out.
        /// </summary>
        [XmlAttribute("PossibleReductionRatios")]
        public int[] PossibleReductionRatios { get; set; }

        [XmlAttribute("HasUsingData")]
        public int HasUsingData { get; set; }

        [XmlAttribute("FrameDirection")]
        public int FrameDirection { get; set; }

        [XmlAttribute("ProxyNumber")]
        public int ProxyNumber { get; set; }

        [XmlAttribute("SubSlotNo")]
        public int SubSlotNo { get; set; }

        [XmlAttribute("SlotNo")]
        public int SlotNo { get; set; }

        [XmlAttribute("StationNo")]
        public int StationNo { get; set; }

        [XmlAttribute("FrameType")]
        public int FrameType { get; set; }

        /// <summary>
        /// The attribute is spelled FrameID. XML matching is case-sensitive, so FrameId would not
        /// match.
        /// </summary>
        [XmlAttribute("FrameID")]
        public int FrameId { get; set; }
    }
}
