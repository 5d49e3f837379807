/*
 * Maps a preplanning DfpFrame element: integer, boolean and text attributes for the frame,
 * followed by Message children placed directly under it with no wrapper.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;


    [Serializable]
    [XmlRoot("DfpFrame")]
    public class IrtPreplanningDfpFrame
    {
        /// <summary>
        /// Starts Messages empty, so a frame with no Message children has an empty list rather than
        /// null.
        /// </summary>
        public IrtPreplanningDfpFrame()
        {
            this.Messages = new List<IrtPreplanningDfpMessage>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("SwitchGroup")]
        public int SwitchGroup { get; set; }

        [XmlAttribute("Direction")]
        public string Direction { get; set; }

        /// <summary>
        /// Here SFCRC16 is a boolean attribute, while both Globals types read an element of the
        /// same name as an integer.
        /// </summary>
        [XmlAttribute("SFCRC16")]
        public bool SfCrc16 { get; set; }

        [XmlAttribute("DWD_Factor")]
        public int DwdFactor { get; set; }

        [XmlAttribute("DWD_RestartFactor")]
        public int DwdRestartFactor { get; set; }

        [XmlElement("Message")]
        public List<IrtPreplanningDfpMessage> Messages { get; set; }
    }
}
