/*
 * Decodes a submodule's input IO data from a received byte buffer into typed values stored on each
 * input item. ProcessIoData walks the input items in order, slicing each item's bytes at a running
 * offset, reversing them and converting them by data type with BitConverter. The raw slice,
 * reversed bytes and converted value are written back onto the item, and string-like items are
 * also passed to the module's view model. The offset and length are instance fields reset at the
 * start of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModulesInterop;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain;

namespace Dorroro.IoCheckerApplication
{
    public class IoCheckIocDataReader
    {
        private const byte DataOk = 0x80;
        /// <summary>
        /// Start of the current item's bytes in the received buffer, rebuilt from zero on every
        /// call.
        /// </summary>
        private int byteOffset;
        /// <summary>
        /// Length of the previous item, added to byteOffset before the next item is read.
        /// </summary>
        private int dataLength;
        public IoCheckIocDataReader()
        {
        }

        public void ProcessIoData(IoCheckerModule module, IList<IoCheckerModule> modules, Submodule submodule, byte[] receivedData, int ioxs)
        {
            // Both fields are reset so offsets never carry over from an earlier buffer.
            this.byteOffset = 0;
            this.dataLength = 0;
            if (submodule != null)
            {
                foreach (var item in submodule.IoDataInfo.Input)
                {
                    // Items are packed back to back: if the first item is 2 bytes long, the second
                    // starts at offset 2.
                    this.byteOffset += this.dataLength;
                    this.dataLength = InitConvertor.GetDataTypeLength(item.DataType, item.Length, true);

                    // An item that does not fit is skipped without a value, but its length still
                    // moves the offset for the items after it.
                    if (this.byteOffset + this.dataLength > receivedData.Length)
                    {
                        continue;
                    }

                    var originalData = receivedData.GetBytes(this.byteOffset, this.dataLength);
                    // The bytes are reversed so the first received byte becomes the most
                    // significant one for BitConverter on a little-endian machine.
                    var sourceData = originalData.GetReversed();
                    object convertedData = null;
                    switch (item.DataType)
                    {
                        case ModuleParameterDataType.Boolean:
                        case ModuleParameterDataType.Byte:
                        case ModuleParameterDataType.Unsigned8:
                            // A one-byte value is read straight from the buffer, so reversing
                            // makes no difference.
                            convertedData = receivedData[this.byteOffset];
                            break;
                        case ModuleParameterDataType.UnsignedShort:
                        case ModuleParameterDataType.Unsigned16:
                            convertedData = BitConverter.ToUInt16(sourceData, 0);
                            break;
                        case ModuleParameterDataType.Short:
                            convertedData = BitConverter.ToInt16(sourceData, 0);
                            break;
                        case ModuleParameterDataType.UnsignedInt:
                        case ModuleParameterDataType.Unsigned32:
                            convertedData = BitConverter.ToUInt32(sourceData, 0);
                            break;
                        case ModuleParameterDataType.TimeSpan:
                            // TimeSpan is delivered as the raw 32-bit count; no conversion to a
                            // TimeSpan object is done here.
                            convertedData = BitConverter.ToUInt32(sourceData, 0);
                            break; 
                        case ModuleParameterDataType.TimeSpanMilli:
                            // Three high-order zero bytes are placed after the reversed data to
                            // fill the eight bytes ToUInt64 needs, so sourceData must be exactly
                            // five bytes.
                            var bitData = new List<byte>(sourceData);
                            bitData.AddRange(new byte[] { 0x00, 0x00, 0x00 });
                            convertedData = BitConverter.ToUInt64(bitData.ToArray(), 0);
                            break;
                        case ModuleParameterDataType.Int:
                            convertedData = BitConverter.ToInt32(sourceData, 0);
                            break;
                        case ModuleParameterDataType.UnsignedLong:
                            convertedData = BitConverter.ToUInt64(sourceData, 0);
                            break;
                        case ModuleParameterDataType.Long:
                            convertedData = BitConverter.ToInt64(sourceData, 0);
                            break;
                        case ModuleParameterDataType.Single:
                            convertedData = BitConverter.ToSingle(sourceData, 0);
                            break;
                        case ModuleParameterDataType.Double:
                            convertedData = BitConverter.ToDouble(sourceData, 0);
                            break;
                        case ModuleParameterDataType.String:
                        case ModuleParameterDataType.OctetString:
                            // Strings get their length recomputed with the flag set to false, and
                            // this length, not the one from the earlier call, moves the offset for
                            // the next item.
                            this.dataLength = InitConvertor.GetDataTypeLength(item.DataType, item.Length, false);
                            originalData = receivedData.GetBytes(this.byteOffset, this.dataLength);
                            sourceData = originalData.GetReversed();
                            var stringValue = sourceData.ToArray();
                            convertedData = stringValue;
                            // Only string items are pushed to the view model; numeric values are
                            // only stored on the item.
                            module.ResolveModuleViewModel().ProcessIoData(stringValue);
                            break;
                        default:
                            // An unknown type stops processing, so later items keep their previous
                            // values.
                            throw new ArgumentException("Unknown data type (" + item.DataType + ")");
                    }

                    // All three properties are set together, so they always describe the same
                    // slice.
                    item.OriginalData = originalData;
                    item.ReversedData = sourceData;
                    item.Value = convertedData;
                }
            }
        }
    }
}
