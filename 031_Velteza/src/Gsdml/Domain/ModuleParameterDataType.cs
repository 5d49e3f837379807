using Velteza.Gsdml.Domain.Base.Attributes;

namespace Velteza.Gsdml.Domain
{
    /// <summary>
    /// Data type of a parameter or an IO data item. The OctetString* types are the types of record
    /// parameters, which are written into the record bytes.
    /// </summary>
    public enum ModuleParameterDataType
    {
        /// <summary>
        /// Values are numbered by position, so inserting or reordering members changes the numbers
        /// of all later members.
        /// </summary>
        Unknown,
        /// <summary>
        /// The attribute gives the GSDML data type name; members without it have no GSDML name of
        /// their own.
        /// </summary>
        [GsdmlDataType("Bit")]
        Bit,
        [GsdmlDataType("BitArea")]
        BitArea,
        BitArray,
        [GsdmlDataType("Boolean")]
        Boolean,
        PBoolean,
        Bool,
        [GsdmlDataType("Integer8")]
        Integer8,
        [GsdmlDataType("Integer16")]
        Integer16,
        [GsdmlDataType("Integer32")]
        Integer32,
        [GsdmlDataType("Integer64")]
        Integer64,
        [GsdmlDataType("Unsigned8")]
        Unsigned8,
        [GsdmlDataType("Unsigned16")]
        Unsigned16,
        [GsdmlDataType("Unsigned32")]
        Unsigned32,
        [GsdmlDataType("Unsigned64")]
        Unsigned64,
        [GsdmlDataType("Float32")]
        Float32,
        [GsdmlDataType("Float64")]
        Float64,
        [GsdmlDataType("OctetString")]
        OctetString,
        [GsdmlDataType("VisibleString")]
        VisibleString,
        String,
        [GsdmlDataType("TimeOfDay with date indication")]
        TimeOfDay,
        TimeSpan,
        TimeSpanMilli,
        Ip,
        ArrayOfBytes,
        Byte,
        Char,
        Short,
        Int,
        Long,
        Int16,
        Int32,
        Int64,
        Uint8,
        Uint16,
        Uint32,
        Uint64,
        UnsignedShort,
        UnsignedInt,
        UnsignedLong,
        Single,
        Double,
        V2,
        /// <summary>
        /// The flag true marks the record-parameter mapping. Both "Bit" and "Boolean" lead here,
        /// and "BitArea" leads to OctetStringUinteger rather than to BitArea.
        /// </summary>
        [GsdmlDataType("Bit", true)]
        [GsdmlDataType("Boolean", true)]
        OctetStringBit,
        [GsdmlDataType("BitArea", true)]
        OctetStringUinteger,
        [GsdmlDataType("Unsigned8", true)]
        OctetStringUnsigned8,
        [GsdmlDataType("Integer8", true)]
        OctetStringInteger8,
        [GsdmlDataType("Unsigned16", true)]
        OctetStringUnsigned16,
        [GsdmlDataType("Integer16", true)]
        OctetStringInteger16,
        [GsdmlDataType("Unsigned32", true)]
        OctetStringUnsigned32,
        [GsdmlDataType("Integer32", true)]
        OctetStringInteger32,
        [GsdmlDataType("Unsigned64", true)]
        OctetStringUnsigned64,
        [GsdmlDataType("Integer64", true)]
        OctetStringInteger64,
        [GsdmlDataType("Float32", true)]
        OctetStringFloat32,
        [GsdmlDataType("VisibleString", true)]
        OctetStringVisibleString,
        /// <summary>
        /// Near-duplicate spellings such as UinSigned8 and Unsigned8 are separate members with
        /// separate values.
        /// </summary>
        UinSigned8,
        UnSigned16,
        UnSigned24,
        UnSigned32,
        Unsigned40,
        UnSigned40
    }

    public static class ModuleParameterDataTypeExtensions
    {
        /// <summary>
        /// The length in bytes of a value of this type; 1 for bits, bytes and the types whose
        /// length the item itself gives.
        /// </summary>
        public static int DataTypeLength(this ModuleParameterDataType dataType)
        {
            // Only the members listed get more than 1. Similar names such as Int32, Uint16 or
            // OctetStringUnsigned16 fall to the default. Example: Integer32 gives 4, and Unsigned8
            // gives 1.
            switch (dataType)
            {
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                    return 2;
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.Float32:
                    return 4;
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Unsigned64:
                case ModuleParameterDataType.Float64:
                    return 8;
                default:
                    return 1;
            }
        }
    }
}
