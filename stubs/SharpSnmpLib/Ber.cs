// Stand-in replacement of Lextm.SharpSnmpLib written for this project: BER (ASN.1) encoding helpers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Writes and reads the BER type-length-value frames that SNMP v1/v2c messages are made of.
    /// </summary>
    internal static class Ber
    {
        /// <summary>
        /// Frames the content with its tag and a short or long form length.
        /// </summary>
        public static byte[] Encode(byte tag, byte[] content)
        {
            var result = new List<byte> { tag };
            int length = content.Length;
            if (length < 0x80)
            {
                result.Add((byte)length);
            }
            else
            {
                var lengthBytes = new List<byte>();
                for (int rest = length; rest > 0; rest >>= 8)
                {
                    lengthBytes.Insert(0, (byte)(rest & 0xFF));
                }

                result.Add((byte)(0x80 | lengthBytes.Count));
                result.AddRange(lengthBytes);
            }

            result.AddRange(content);
            return result.ToArray();
        }

        /// <summary>
        /// Joins the encoded parts into one constructed frame (SEQUENCE or PDU).
        /// </summary>
        public static byte[] Encode(byte tag, IEnumerable<byte[]> parts)
        {
            var content = new List<byte>();
            foreach (byte[] part in parts)
            {
                content.AddRange(part);
            }

            return Encode(tag, content.ToArray());
        }

        /// <summary>
        /// Reads the tag and length at position and moves position to the content; returns where the content ends.
        /// </summary>
        public static int ReadHeader(byte[] buffer, ref int position, int end, out byte tag)
        {
            if (position + 2 > end)
            {
                throw new InvalidDataException("BER frame truncated.");
            }

            tag = buffer[position++];
            int length = buffer[position++];
            if (length >= 0x80)
            {
                int count = length & 0x7F;
                if (count == 0 || count > 4 || position + count > end)
                {
                    throw new InvalidDataException("Unsupported BER length.");
                }

                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | buffer[position++];
                }
            }

            if (length < 0 || position + length > end)
            {
                throw new InvalidDataException("BER content exceeds the buffer.");
            }

            return position + length;
        }

        /// <summary>
        /// Reads the frame at position as a value and moves position past it.
        /// </summary>
        public static ISnmpData ReadData(byte[] buffer, ref int position, int end)
        {
            byte tag;
            int length = ReadHeader(buffer, ref position, end, out tag) - position;
            var content = new byte[length];
            Array.Copy(buffer, position, content, 0, length);
            position += length;
            switch ((SnmpType)tag)
            {
                case SnmpType.Integer32:
                    return new Integer32((int)ReadSigned(content));
                case SnmpType.OctetString:
                    return new OctetString(content);
                case SnmpType.Null:
                    return new Null();
                case SnmpType.ObjectIdentifier:
                    return new ObjectIdentifier(content);
                case SnmpType.IPAddress:
                    return new IP(content);
                case SnmpType.Counter32:
                    return new Counter32((uint)ReadUnsigned(content));
                case SnmpType.Gauge32:
                    return new Gauge32((uint)ReadUnsigned(content));
                case SnmpType.TimeTicks:
                    return new TimeTicks((uint)ReadUnsigned(content));
                case SnmpType.NoSuchObject:
                    return new NoSuchObject();
                case SnmpType.NoSuchInstance:
                    return new NoSuchInstance();
                case SnmpType.EndOfMibView:
                    return new EndOfMibView();
                default:
                    throw new InvalidDataException(string.Format("Unsupported SNMP type 0x{0:X2}.", tag));
            }
        }

        /// <summary>
        /// Two's complement content in the fewest bytes.
        /// </summary>
        public static byte[] Signed(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!(value == 0 && bytes[0] < 0x80) && !(value == -1 && bytes[0] >= 0x80));
            return bytes.ToArray();
        }

        /// <summary>
        /// Content of an unsigned application type; a leading zero keeps the top bit clear.
        /// </summary>
        public static byte[] Unsigned(uint value)
        {
            return Signed(value);
        }

        private static long ReadSigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 8)
            {
                throw new InvalidDataException("Invalid INTEGER length.");
            }

            long value = (sbyte)content[0];
            for (int i = 1; i < content.Length; i++)
            {
                value = (value << 8) | content[i];
            }

            return value;
        }

        private static ulong ReadUnsigned(byte[] content)
        {
            if (content.Length == 0 || content.Length > 5)
            {
                throw new InvalidDataException("Invalid unsigned length.");
            }

            ulong value = 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }

            return value;
        }
    }
}
