/*
 * Maps a module parameter data type to its size in bits, or in bytes when the caller asks for
 * bytes.
 */
using System;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop
{
    public static class InitConvertor
    {
        public static int GetDataTypeLength(ModuleParameterDataType dataType, int len, bool isLengthInBytes)
        {
            int result = 0;
            // Fixed types get a set width whatever len says: UnSigned24 is sized as 32 and both
            // 40-bit names as 64. Only OctetString takes len, as given. Any other type throws
            // ArgumentException naming the type.
            switch (dataType)
            {
                case ModuleParameterDataType.Unsigned8:
                case ModuleParameterDataType.UinSigned8:
                    result = 8;
                    break;
                case ModuleParameterDataType.Unsigned16:
                case ModuleParameterDataType.UnSigned16:
                    result = 16;
                    break;
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.UnSigned32:
                case ModuleParameterDataType.UnSigned24:
                    result = 32;
                    break;
                case ModuleParameterDataType.Unsigned40:
                case ModuleParameterDataType.UnSigned40:
                    result = 64;
                    break;
                case ModuleParameterDataType.OctetString:
                    result = len;
                    break;
                default:
                    throw new ArgumentException("Unknown data type (" + dataType + ")");
            }
            if (isLengthInBytes)
            {
                // Integer division: Unsigned16 gives 16 bits or 2 bytes, UnSigned24 gives 4 bytes,
                // and an OctetString len of 12 gives 1.
                result /= 8;
            }
            return result;
        }
    }
}
