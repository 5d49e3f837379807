namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using PcapDotNet.Packets.PnioCm;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Where an asset sits: a slot and subslot range or a tree of levels.
    /// </summary>
    [Serializable]
    public class AmLocation : IScannerAmLocation
    {
        public AmStructure Structure { get; set; }

        public ushort BeginSlotNumber { get; set; }

        public ushort BeginSubslotNumber { get; set; }

        public ushort EndSlotNumber { get; set; }

        public ushort EndSubslotNumber { get; set; }

        public ushort Level0 { get; set; }

        public ushort Level1 { get; set; }

        public ushort Level2 { get; set; }

        public ushort Level3 { get; set; }

        public ushort Level4 { get; set; }

        public ushort Level5 { get; set; }

        public ushort Level6 { get; set; }

        public ushort Level7 { get; set; }

        public ushort Level8 { get; set; }

        public ushort Level9 { get; set; }

        public ushort Level10 { get; set; }

        public ushort Level11 { get; set; }

        /// <summary>
        /// The levels of the tree location, from the top.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<ushort> Levels => new[] { this.Level0, this.Level1, this.Level2, this.Level3, this.Level4, this.Level5, this.Level6, this.Level7, this.Level8, this.Level9, this.Level10, this.Level11 };
    }
}
