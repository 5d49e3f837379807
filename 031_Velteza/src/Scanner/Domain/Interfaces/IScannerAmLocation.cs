namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;
    using PcapDotNet.Packets.PnioCm;

    /// <summary>
    /// Where an asset sits: slot and subslot range or a level list.
    /// </summary>
    public interface IScannerAmLocation
    {
        ushort BeginSlotNumber { get; set; }

        ushort BeginSubslotNumber { get; set; }

        ushort EndSlotNumber { get; set; }

        ushort EndSubslotNumber { get; set; }

        /// <summary>
        /// Levels can only be read as a whole. The single levels are set through Level0 to Level11.
        /// </summary>
        IEnumerable<ushort> Levels { get; }

        /// <summary>
        /// AmStructure comes from the PNIO CM packet library.
        /// </summary>
        AmStructure Structure { get; set; }

        ushort Level0 { get; set; }

        ushort Level1 { get; set; }

        ushort Level2 { get; set; }

        ushort Level3 { get; set; }

        ushort Level4 { get; set; }

        ushort Level5 { get; set; }

        ushort Level6 { get; set; }

        ushort Level7 { get; set; }

        ushort Level8 { get; set; }

        ushort Level9 { get; set; }

        ushort Level10 { get; set; }

        ushort Level11 { get; set; }
    }
}
