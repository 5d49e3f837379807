/*
 * Lists the GSDML parameter data types with fixed numeric values; ParseGsdmlDataType maps text
 * onto these.
 */
namespace Dorroro.Gsdml
{
    public enum ModuleParameterDataType
    {
        /// <summary>
        /// As the zero value, Bit is what an unassigned field of this type holds.
        /// </summary>
        Bit = 0,
        BitArea = 1,
        Integer8 = 2,
        Integer16 = 3,
        Integer32 = 4,
        Integer64 = 5,
        Unsigned8 = 6,
        Unsigned16 = 7,
        Unsigned32 = 8,
        Unsigned64 = 9,
        Float32 = 10,
        Float64 = 11,
        OctetString = 12,
        VisibleString = 13,
        F_MessageTrailer4Byte = 14,
        F_MessageTrailer5Byte = 15,
        /// <summary>
        /// Parse failures in ParseGsdmlDataType yield this value.
        /// </summary>
        Unknown = 16,
    }
}
