/*
 * Maps the Globals element of a preplanning document. It shares its root name and most fields with
 * IrtPlanningGlobals but is a separate type. It lacks FramePreamble, StartTime, SendSyncLast and
 * CheckForSingleRing, and adds MaxSizeRED and MaxPackgroupSwitches. Values move between the two
 * types only by copying properties.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Globals")]
    public class IrtPreplanningGlobals
    {
        [XmlElement("ByteLengthFactor")]
        public int ByteLengthFactor { get; set; }

        [XmlElement("FrameHeader")]
        public int FrameHeader { get; set; }

        [XmlElement("FrameTrailer")]
        public int FrameTrailer { get; set; }

        [XmlElement("RedShift")]
        public bool RedShift { get; set; }

        [XmlElement("RedShiftTxOffset")]
        public int RedShiftTxOffset { get; set; }

        [XmlElement("MaxTimeLag")]
        public int MaxTimeLag { get; set; }

        [XmlElement("MinInterLsduGap")]
        public int MinInterLsduGap { get; set; }

        [XmlElement("StartAlignedBorder")]
        public bool StartAlignedBorder { get; set; }

        [XmlElement("AdaptTimeLag")]
        public bool AdaptTimeLag { get; set; }

        [XmlElement("ShortestPaths")]
        public bool ShortestPaths { get; set; }

        /// <summary>
        /// ShareEdges, Reductions and MaxPhases stay raw strings, as in the planning globals, so
        /// their content is not checked when read.
        /// </summary>
        [XmlElement("ShareEdges")]
        public string ShareEdges { get; set; }

        [XmlElement("Reductions")]
        public string Reductions { get; set; }

        [XmlElement("MaxPhases")]
        public string MaxPhases { get; set; }

        [XmlElement("AdditionalLinkDelay")]
        public int AdditionalLinkDelay { get; set; }

        [XmlElement("MaxTxRxTime")]
        public int MaxTxRxTime { get; set; }

        [XmlElement("FrameMinDataLength")]
        public int FrameMinDataLength { get; set; }

        [XmlElement("SFFrameAppendix")]
        public int SfFrameAppendix { get; set; }

        [XmlElement("SFCRC16")]
        public int SfCrc16 { get; set; }

        [XmlElement("SFEndDelimiter")]
        public int SfEndDelimiter { get; set; }

        [XmlElement("ReportResourceConflicts")]
        public bool ReportResourceConflicts { get; set; }

        /// <summary>
        /// The C# names MaxSizeRed and MaxPackgroupSwitches differ from the XML names; the quoted
        /// strings are what the document must match.
        /// </summary>
        [XmlElement("MaxSizeRED")]
        public int MaxSizeRed { get; set; }

        [XmlElement("MaxPackgroupSwitches")]
        public int MaxPackgroupSwitches { get; set; }
    }
}
