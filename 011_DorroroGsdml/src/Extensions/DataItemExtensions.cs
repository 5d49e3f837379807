/*
 * Works out the size of a module parameter data type in bits, or in whole bytes when asked, so
 * callers can lay out parameter data. Fixed-width integers and the two message trailers have
 * built-in sizes, and OctetString takes its size from the caller. Any type not listed, such as Bit
 * or BitArea, raises an ArgumentException.
 */
using System;

namespace Dorroro.Gsdml.Extensions
{
    public static class DataItemExtensions
    {
        /// <summary>
        /// The len argument is read only for OctetString, where it is treated as a bit count like
        /// the fixed sizes; for every other type it is ignored.
        /// </summary>
        public static int GetDataTypeLength(this ModuleParameterDataType dataType, int len, bool isLengthInBytes = false)
        {
            var lDataTypeLength = 0;
            switch (dataType)
            {
                case ModuleParameterDataType.Integer8:
                case ModuleParameterDataType.Unsigned8:
                    {
                        lDataTypeLength = 8;
                        break;
                    }

                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                    {
                        lDataTypeLength = 16;
                        break;
                    }

                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.F_MessageTrailer4Byte:
                    {
                        lDataTypeLength = 32;
                        break;
                    }

                case ModuleParameterDataType.F_MessageTrailer5Byte:
                    {
                        lDataTypeLength = 40;
                        break;
                    }

                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Unsigned64:
                    {
                        lDataTypeLength = 64;
                        break;
                    }

                case ModuleParameterDataType.OctetString:
                    {
                        // The caller's len passes through unchanged here, so with isLengthInBytes
                        // an OctetString len of 24 becomes 3.
                        lDataTypeLength = len;
                        break;
                    }

                default:
                    {
                        throw new ArgumentException("Unknown data type (" + dataType.ToString() + ")");
                    }
            }

            // The division is integer division: Integer16 gives 16 / 8 = 2 and
            // F_MessageTrailer5Byte gives 40 / 8 = 5, but an OctetString len of 12 gives 1 because
            // the remainder is dropped.
            if (isLengthInBytes)
            {
                lDataTypeLength /= 8;
            }

            return lDataTypeLength;
        }
    }
}
