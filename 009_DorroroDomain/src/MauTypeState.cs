/*
 * Numbers the medium attachment unit types that a port reports, and is used as IPort.MauType.
 * Names follow Ethernet MAU naming: a leading speed, then the medium, then HD or FD for half or
 * full duplex. The values run consecutively from 0 to 78, and the last value jumps to 141.
 */
namespace Dorroro.Domain
{
    /// <summary>
    /// Represents the MAU types from the LLDP frame.
    /// Types came from http://oid-info.com/get/1.3.111.2.802.1.1.4.1.3
    /// </summary>
    public enum MauTypeState
    {
        /// <summary>
        /// Unknown is 0, which is also the default of an unassigned enum, so a MAU type that was
        /// never read shows as Unknown.
        /// </summary>
        Unknown = 0,
        MauAUI = 1,
        Mau10Base5 = 2,
        MauFoirl = 3,
        Mau10Base2 = 4,
        Mau10BaseT = 5,
        Mau10BaseFP = 6,
        Mau10BaseFB = 7,
        Mau10BaseFL = 8,
        Mau10Broad36 = 9,
        Mau10BaseTXHD = 10,
        Mau10BaseTXFD = 11,
        Mau10BaseFLHD = 12,
        Mau10BaseFLFD = 13,
        Mau10BaseT4 = 14,
        Mau100BaseTXHD = 15,
        /// <summary>
        /// As an example of the naming, 16 is 100BASE-TX at full duplex, while 15 is the same
        /// medium at half duplex.
        /// </summary>
        Mau100BaseTXFD = 16,
        Mau100BaseFXHD = 17,
        Mau100BaseFXFD = 18,
        Mau100BaseT2HD = 19,
        Mau100BaseT2FD = 20,
        Mau1000BaseXHD = 21,
        Mau1000BaseXFD = 22,
        Mau1000BaseLXHD = 23,
        Mau1000BaseLXFD = 24,
        Mau1000BaseSXHD = 25,
        Mau1000BaseSXFD = 26,
        Mau1000BaseCXHD = 27,
        Mau1000BaseCXFD = 28,
        Mau1000BaseTHD = 29,
        Mau1000BaseTFD = 30,
        Mau10GbaseFX = 31,
        Mau10GbaseLX4 = 32,
        Mau10GbaseR = 33,
        Mau10GbaseER = 34,
        Mau10GbaseLR = 35,
        Mau10GbaseSR = 36,
        Mau10GbaseW = 37,
        Mau10GbaseEW = 38,
        Mau10GbaseLW = 39,
        Mau10GbaseSW = 40,
        Mau10GbaseCX4 = 41,
        Mau2BaseTL = 42,
        Mau10PassTS = 43,
        Mau100BaseBX10D = 44,
        Mau100BaseBX10U = 45,
        Mau100BaseLX10 = 46,
        Mau1000BaseBX10D = 47,
        Mau1000BaseBX10U = 48,
        Mau1000BaseLX10 = 49,
        Mau1000BasePX10D = 50,
        Mau1000BasePX10U = 51,
        Mau1000BasePX20D = 52,
        Mau1000BasePX20U = 53,
        Mau100BasePXFD = 54,
        Mau10GBaseLRM = 55,
        Mau1000BaseKX = 56,
        Mau1000BaseKX4 = 57,
        Mau1000BaseKR = 58,
        Mau10G1GBasePRXD1 = 59,
        Mau10G1GBasePRXD2 = 60,
        Mau10G1GBasePRXD3 = 61,
        Mau10G1GBasePRXU1 = 62,
        Mau10G1GBasePRXU2 = 63,
        Mau10G1GBasePRXU3 = 64,
        Mau10GBasePRD1 = 65,
        Mau10GBasePRD2 = 66,
        Mau10GBasePRD3 = 67,
        Mau10GBasePRU1 = 68,
        Mau10GBasePRU3 = 69,
        Mau40GbaseKR4 = 70,
        Mau40GbaseCR4 = 71,
        Mau40GbaseSR4 = 72,
        Mau40GbaseFR = 73,
        Mau40GbaseLR4 = 74,
        Mau100GbaseCR10 = 75,
        Mau100GbaseSR10 = 76,
        Mau100GbaseLR4 = 77,
        Mau100GbaseER4 = 78,
        /// <summary>
        /// Because 141 follows 78 with no values in between, casting a number from 79 to 140 gives
        /// an unnamed MauTypeState, which Enum.IsDefined reports as false.
        /// </summary>
        Mau10BaseT1L = 141
    }
}
