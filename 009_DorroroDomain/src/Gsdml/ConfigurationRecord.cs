/*
 * Holds a module configuration record as a byte buffer, along with the typed parameters that
 * describe its fields. Reading Data rebuilds the buffer by walking Parameters in list order and
 * writing each value at its byte offset, and at its bit offset for bit types. A later parameter
 * covering the same bytes therefore overwrites an earlier one. When any parameter exists, a buffer
 * long enough for every offset must be assigned through Data before Data is read.
 */
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dorroro.Domain.Gsdml
{
    [Serializable]
    public class ConfigurationRecord : IGsdmlModuleConfigurationRecord
    {
        /// <summary>
        /// The constructor does not allocate this buffer, so it stays null until Data is assigned.
        /// </summary>
        private byte[] data;
        public UInt32 SubmoduleIdentNumber { get; set; }

        public string ModuleItemId { get; set; }
        public int Index { get; set; }
        public int Length { get; set; }
        public int TransferSequence { get; set; }

        public byte[] Data
        {
            get
            {
                // The buffer is refreshed in place on every read, so both the returned array and
                // the array assigned earlier reflect the current parameter values.
                this.SetDataFromParameters();
                return this.data;
            }

            set
            {
                this.data = value;
            }
        }

        public string Name { get; set; }

        public List<ModuleParameter> Parameters { get; set; }

        IList<IGsdmlModuleParameter> IGsdmlModuleConfigurationRecord.Parameters
        {
            get
            {
                // A new list is built on each access, so adding to the returned list does not
                // change this record; use AddParameter instead.
                return this.Parameters.Cast<IGsdmlModuleParameter>().ToList();
            }
        }

        public ConfigurationRecord()
        {
            this.Parameters = new List<ModuleParameter>();
            this.ModuleItemId = string.Empty;
        }

        /// <summary>
        /// Converts each parameter value with Convert and writes it into data at ByteOffset. An
        /// unknown DataType throws NotImplementedException after earlier parameters have already
        /// been written.
        /// </summary>
        private void SetDataFromParameters()
        {
            foreach (ModuleParameter p in this.Parameters)
            {
                switch (p.DataType)
                {
                    case ModuleParameterDataType.OctetStringBit:
                        // For example, value 1 at BitOffset 0 of byte 0x0A gives 0x0B, and the
                        // other bits are kept.
                        this.data[p.ByteOffset] = this.SetBit(this.data[p.ByteOffset], p.BitOffset, Convert.ToByte(p.Value));
                        break;
                    case ModuleParameterDataType.OctetStringUinteger:
                        this.data[p.ByteOffset] = this.SetBitArea(this.data[p.ByteOffset], p.BitOffset, p.BitLength, Convert.ToByte(p.Value));
                        break;
                    case ModuleParameterDataType.OctetStringUnsigned8:
                        this.data[p.ByteOffset] = Convert.ToByte(p.Value);
                        break;
                    case ModuleParameterDataType.OctetStringInteger8:
                        this.data[p.ByteOffset] = (byte)Convert.ToSByte(p.Value);
                        break;
                    case ModuleParameterDataType.OctetStringUnsigned16:
                        UInt16 u16value = Convert.ToUInt16(p.Value);
                        // Reversing the BitConverter output puts the most significant byte first
                        // on a little-endian host, so 0x1234 at ByteOffset 2 writes data[2] = 0x12
                        // and data[3] = 0x34.
                        byte[] u16values = BitConverter.GetBytes(u16value).Reverse().ToArray();
                        u16values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringInteger16:
                        Int16 i16value = Convert.ToInt16(p.Value);
                        byte[] i16values = BitConverter.GetBytes(i16value).Reverse().ToArray();
                        i16values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringUnsigned32:
                        UInt32 u32value = Convert.ToUInt32(p.Value);
                        byte[] u32values = BitConverter.GetBytes(u32value).Reverse().ToArray();
                        u32values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringInteger32:
                        Int32 i32value = Convert.ToInt32(p.Value);
                        byte[] i32values = BitConverter.GetBytes(i32value).Reverse().ToArray();
                        i32values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringUnsigned64:
                        UInt64 u64value = Convert.ToUInt64(p.Value);
                        byte[] u64values = BitConverter.GetBytes(u64value).Reverse().ToArray();
                        u64values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringInteger64:
                        Int64 i64value = Convert.ToInt64(p.Value);
                        byte[] i64values = BitConverter.GetBytes(i64value).Reverse().ToArray();
                        i64values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringFloat32:
                        // The value is read as a double and narrowed to float, then its four bytes
                        // are reversed as in the integer cases.
                        float f32value = (float)Convert.ToDouble(p.Value);
                        byte[] f32values = BitConverter.GetBytes(f32value).Reverse().ToArray();
                        f32values.CopyTo(this.data, p.ByteOffset);
                        break;
                    case ModuleParameterDataType.OctetStringVisibleString:
                        // The field is a fixed Length bytes: a shorter UTF-8 encoding leaves
                        // trailing zero bytes, and a longer one makes CopyTo throw.
                        byte[] str = new byte[p.Length];
                        Encoding.UTF8.GetBytes(p.Value.ToString()).ToArray().CopyTo(str, 0);
                        str.CopyTo(this.data, p.ByteOffset);
                        break;
                    default:
                        throw new NotImplementedException("Unknown data type (" + p.DataType.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Clears the bit at bitOffset and then ORs in the value, so the rest of input is
        /// unchanged; any value other than 0 or 1 throws.
        /// </summary>
        private byte SetBit(byte input, int bitOffset, byte value)
        {
            byte result = input;

            if ((value != 1) && (value != 0))
            {
                throw new ArgumentOutOfRangeException("Value must be 0 or 1, passed value was " + value.ToString());
            }

            result &= (byte)~(1 << bitOffset);
            result |= (byte)(value << bitOffset);

            return result;
        }

        /// <summary>
        /// Replaces bitLength bits starting at bitOffset with value. For example, input 0xFF with
        /// offset 2, length 3 and value 5 has bits 2 to 4 cleared to give 0xE3, then ORed with 5
        /// &lt;&lt; 2 = 0x14 to give 0xF7. A value of 2^bitLength or more throws.
        /// </summary>
        private byte SetBitArea(byte input, int bitOffset, int bitLength, byte value)
        {
            byte result = input;

            if (value >= Math.Pow(2, bitLength))
            {
                throw new ArgumentOutOfRangeException("value", "Value must fit into specified bit length.");
            }

            for (int i = 0; i < bitLength; i++)
            {
                result &= (byte)~(1 << (bitOffset + i));
            }

            result |= (byte)(value << bitOffset);

            return result;
        }

        /// <summary>
        /// Ignores arguments that are not ModuleParameter instances and any that List.Contains
        /// already finds in Parameters.
        /// </summary>
        public void AddParameter(IGsdmlModuleParameter parameter)
        {
            ModuleParameter p = parameter as ModuleParameter;

            if ((p != null) && !this.Parameters.Contains(p))
            {
                this.Parameters.Add(p);
            }
        }
    }
}
