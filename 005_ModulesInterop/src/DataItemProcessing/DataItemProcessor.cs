using System;
using System.Linq;
using Dorroro.Domain.Gsdml;
using ModulesInterop.DataItemProcessing.Domain;
using Velteza.Gsdml.Domain;

namespace ModulesInterop.DataItemProcessing
{
    /// <summary>
    /// Process data bytes of IO data items. A byte array value is taken as the item's bytes; a
    /// number is written most significant byte first in the size of the item's data type.
    /// </summary>
    public class DataItemProcessor : IDataItemProcessor
    {
        public byte[] GetDataItemBytes(DataItemBytesData data)
        {
            var item = data.DataItem;
            // An explicit Length wins; with Length 0 the size comes from the data type, so a
            // 2-byte type gives 2 bytes.
            int length = item.Length > 0 ? item.Length : item.DataType.DataTypeLength();
            var bytes = new byte[length];
            if (item.Value is byte[] valueBytes)
            {
                // A shorter array leaves the remaining bytes zero, and a longer one is cut after
                // length bytes.
                Array.Copy(valueBytes, bytes, Math.Min(length, valueBytes.Length));
            }
            else if (item.Value is float || item.Value is double || item.DataType == ModuleParameterDataType.Float32 || item.DataType == ModuleParameterDataType.Float64)
            {
                var floatBytes = item.DataType == ModuleParameterDataType.Float64 ? BitConverter.GetBytes(Convert.ToDouble(item.Value)) : BitConverter.GetBytes(Convert.ToSingle(item.Value));
                // Reversed so the float goes most significant byte first, the same order as the
                // integers below.
                Array.Copy(floatBytes.Reverse().ToArray(), bytes, Math.Min(length, floatBytes.Length));
            }
            else if (item.Value != null)
            {
                ulong raw = ToRaw(item.Value);
                // Fills from the last byte backwards, so 0x1234 in 2 bytes gives 12 34, and in 1
                // byte only 34. Bits beyond the length are dropped, and bytes past the eighth stay
                // zero.
                for (int i = length - 1; i >= 0; i--, raw >>= 8)
                {
                    bytes[i] = (byte)raw;
                }
            }

            // A null value gives length zero bytes.
            return bytes;
        }

        public bool GetBitValue(DataItemBitValueData data)
        {
            var bytes = GetDataItemBytes(data);
            // A byte offset past the end reads as false. Bit 0 is the least significant bit of the
            // byte.
            return data.ByteOffset < bytes.Length && (bytes[data.ByteOffset] & (1 << data.BitOffset)) != 0;
        }

        public void SetBitValue(DataItemBitValueData data)
        {
            var item = data.DataItem;
            var bytes = GetDataItemBytes(data);
            if (data.ByteOffset >= bytes.Length)
            {
                return;
            }

            var mask = (byte)(1 << data.BitOffset);
            bytes[data.ByteOffset] = data.Value ? (byte)(bytes[data.ByteOffset] | mask) : (byte)(bytes[data.ByteOffset] & ~mask);
            // A null or byte array value is stored back as the changed bytes.
            if (item.Value == null || item.Value is byte[])
            {
                item.Value = bytes;
                return;
            }

            // Folds the bytes back, first byte highest, e.g. 12 34 becomes 0x1234, then converts
            // to the value's current type.
            ulong raw = bytes.Aggregate(0UL, (current, b) => (current << 8) | b);
            item.Value = FromRaw(raw, item.Value.GetType());
        }

        public void SetDataItemUnits(DataItemUnitsData data)
        {
            var item = data.DataItem;
            // Null and byte arrays are stored as they are, whatever the data type.
            if (data.Units == null || data.Units is byte[])
            {
                item.Value = data.Units;
                return;
            }

            switch (item.DataType)
            {
                case ModuleParameterDataType.Float32:
                    item.Value = Convert.ToSingle(data.Units);
                    break;
                case ModuleParameterDataType.Float64:
                    item.Value = Convert.ToDouble(data.Units);
                    break;
                default:
                    // Rounds half to even (2.5 gives 2) and keeps only the low bits of the CLR
                    // type, so 300 stored as a byte becomes 44.
                    item.Value = FromRaw(ToRaw(Math.Round(Convert.ToDouble(data.Units))), ClrType(item.DataType));
                    break;
            }
        }

        private static ulong ToRaw(object value)
        {
            // Signed values are sign-extended: -1 becomes all ones and is written as FF FF in 2
            // bytes. The ulong case avoids the Int64 overflow above long.MaxValue.
            return value is ulong number ? number : unchecked((ulong)Convert.ToInt64(value));
        }

        private static object FromRaw(ulong raw, Type type)
        {
            // Keeps the low bits of the target type. Types not listed get the raw ulong.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return raw != 0;
                case TypeCode.SByte: return unchecked((sbyte)raw);
                case TypeCode.Byte: return unchecked((byte)raw);
                case TypeCode.Int16: return unchecked((short)raw);
                case TypeCode.UInt16: return unchecked((ushort)raw);
                case TypeCode.Int32: return unchecked((int)raw);
                case TypeCode.UInt32: return unchecked((uint)raw);
                case TypeCode.Int64: return unchecked((long)raw);
                default: return raw;
            }
        }

        /// <summary>
        /// Unsigned8 and every type not listed map to byte.
        /// </summary>
        private static Type ClrType(ModuleParameterDataType dataType)
        {
            switch (dataType)
            {
                case ModuleParameterDataType.Integer8: return typeof(sbyte);
                case ModuleParameterDataType.Integer16: return typeof(short);
                case ModuleParameterDataType.Unsigned16: return typeof(ushort);
                case ModuleParameterDataType.Integer32: return typeof(int);
                case ModuleParameterDataType.Unsigned32: return typeof(uint);
                case ModuleParameterDataType.Integer64: return typeof(long);
                case ModuleParameterDataType.Unsigned64: return typeof(ulong);
                default: return typeof(byte);
            }
        }
    }
}
