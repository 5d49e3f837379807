/*
 * Holds one configuration record as a raw byte buffer plus a list of typed parameters. Reading
 * Data writes each parameter's value into the buffer at its byte offset and returns that same
 * buffer. The buffer must therefore be assigned first and be long enough for every offset.
 * Multi-byte numbers are reversed from BitConverter's order, which gives big-endian bytes on
 * little-endian machines. Bit fields are merged into the existing byte so that neighbouring bits
 * survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gsdml {
    /// <summary>
    /// A configuration record of a DAP as stored in a GSDML file.
    /// Contains all fields such as description, values, constraints etc.
    /// </summary>
    [Serializable]
    public class ConfigurationRecord {
        public uint SubmoduleIdentNumber { get; set; }
        public string ModuleItemId { get; set; }
        public int Index { get; set; }
        public int Length { get; set; }
        public int TransferSequence { get; set; }

        /// <summary>
        /// The Data getter changes this array in place, so an array passed to the setter is itself
        /// modified on each read.
        /// </summary>
        private byte[] data;
        public byte[] Data
        {
            get
            {
                // Each read rewrites the parameter bytes, so changes made to Parameters after an
                // earlier read still appear; bytes not covered by any parameter keep their
                // assigned content.
                SetDataFromParameters();
                return data;
            }
            set
            {
                data = value;
            }
        }
        public string Name { get; set; }

        /// <summary>
        /// List of parameters for the current configuration record
        /// </summary>
        public List<ModuleParameter> Parameters { get; set; }

        public ConfigurationRecord() {
            // With no parameters, reading Data returns the assigned buffer unchanged.
            Parameters = new List<ModuleParameter>();
            ModuleItemId = string.Empty;
        }

        private void SetDataFromParameters() {
            foreach (var parameter in Parameters) {

                switch (parameter.DataType) {
                    case ModuleParameterDataType.Bit:
                        // The value must convert to 0 or 1, or SetBit throws.
                        data[parameter.ByteOffset] = SetBit(data[parameter.ByteOffset], parameter.BitOffset, Convert.ToByte(parameter.Value));
                        break;
                    case ModuleParameterDataType.BitArea:
                        data[parameter.ByteOffset] = SetBitArea(data[parameter.ByteOffset], parameter.BitOffset, parameter.BitLength, Convert.ToByte(parameter.Value));
                        break;
                    case ModuleParameterDataType.Integer8:
                        // The unchecked cast keeps the two's complement bits, for example -1 is
                        // stored as 0xFF.
                        data[parameter.ByteOffset] = unchecked((byte)Convert.ToSByte(parameter.Value));
                        break;
                    case ModuleParameterDataType.Unsigned8:
                        data[parameter.ByteOffset] = Convert.ToByte(parameter.Value);
                        break;
                    case ModuleParameterDataType.Unsigned16:
                        // Example: 0x1234 gives BitConverter bytes 34 12 on a little-endian
                        // machine, reversed to 12 34 and copied at ByteOffset; CopyTo throws if
                        // fewer than two bytes remain.
                        BitConverter.GetBytes(Convert.ToUInt16(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Integer16:
                        BitConverter.GetBytes(Convert.ToInt16(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Unsigned32:
                        BitConverter.GetBytes(Convert.ToUInt32(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Integer32:
                        BitConverter.GetBytes(Convert.ToInt32(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Unsigned64:
                        BitConverter.GetBytes(Convert.ToUInt64(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Integer64:
                        BitConverter.GetBytes(Convert.ToInt64(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.Float32:
                        // The value is parsed as double and then narrowed to float before its four
                        // bytes are written.
                        BitConverter.GetBytes((float)Convert.ToDouble(parameter.Value)).Reverse().ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    case ModuleParameterDataType.VisibleString:
                        // Only the UTF-8 bytes of the string are copied, with no terminator or
                        // padding, so a shorter string leaves the old trailing bytes in place.
                        System.Text.Encoding.UTF8.GetBytes(parameter.Value.ToString()).ToArray().CopyTo(data, parameter.ByteOffset);
                        break;
                    default:
                         // Any other data type, Boolean-like or not listed above, makes every read
                         // of Data throw.
                         throw new NotImplementedException("Unknown data type (" + parameter.DataType.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Clears the bit at bitOffset and ORs in value; for example, input 0b0000_0101 with offset
        /// 2 and value 0 gives 0b0000_0001.
        /// </summary>
        private byte SetBit(byte input, int bitOffset, byte value) {
            byte inputByte = input;

            if (value != 1 && value != 0) {
                throw new ArgumentOutOfRangeException("Value must be 0 or 1, passed value was " + value.ToString());
            }

            inputByte = (byte)((inputByte & ~(1 << bitOffset)) | (value << bitOffset));
            return inputByte;
        }

        private byte SetBitArea(byte input, int bitOffset, int bitLength, byte value) {
            byte inputByte = input;

            // The value must fit in bitLength bits; with bitLength 2 the limit is 4, so 3 passes
            // and 4 throws.
            if (value >= Math.Pow(2, bitLength)) {
                throw new ArgumentOutOfRangeException("value", "Value must fit into specified bit length.");
            }

            // delete old value
            for (int i = 0; i < bitLength; ++i) {
                // Addition binds tighter than the shift, so bits bitOffset through
                // bitOffset+bitLength-1 are cleared.
                inputByte &= (byte)~(1 << bitOffset + i);
            }

            // set new value
            inputByte |= (byte)(value << bitOffset);

            return inputByte;
        }
    }
}
