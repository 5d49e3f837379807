// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.Ethernet;

namespace PcapDotNet.Packets
{
    /// <summary>
    /// Byte order of multi-byte numbers.
    /// </summary>
    public enum Endianity : byte
    {
        Small,
        Big
    }

    public enum DataLinkKind
    {
        Ethernet
    }

    /// <summary>
    /// The link layer a packet starts with.
    /// </summary>
    public struct DataLink
    {
        public DataLink(DataLinkKind kind)
        {
            Kind = kind;
        }

        public static DataLink Ethernet => new DataLink(DataLinkKind.Ethernet);

        public DataLinkKind Kind { get; }
    }

    /// <summary>
    /// A frame with its capture time. Two packets are equal when their bytes are equal.
    /// </summary>
    public sealed class Packet : IEquatable<Packet>
    {
        private EthernetDatagram ethernet;

        public Packet(byte[] data, DateTime timestamp, DataLink dataLink)
        {
            Buffer = data ?? throw new ArgumentNullException(nameof(data));
            Timestamp = timestamp;
            DataLink = dataLink;
        }

        public byte[] Buffer { get; }

        public int Length => Buffer.Length;

        public DateTime Timestamp { get; }

        public DataLink DataLink { get; }

        public EthernetDatagram Ethernet => ethernet ?? (ethernet = new EthernetDatagram(Buffer, 0, Buffer.Length));

        public bool Equals(Packet other) => other != null && Buffer.SequenceEqual(other.Buffer);

        public override bool Equals(object obj) => Equals(obj as Packet);

        public override int GetHashCode()
        {
            int hash = Length;
            for (int i = 0; i < Math.Min(Length, 32); i++)
            {
                hash = hash * 31 + Buffer[i];
            }
            return hash;
        }
    }

    /// <summary>
    /// A view on part of a packet's bytes; protocol datagrams derive from it.
    /// </summary>
    public class Datagram
    {
        public Datagram(byte[] data)
            : this(data, 0, data.Length)
        {
        }

        internal Datagram(byte[] buffer, int offset, int length)
        {
            Buffer = buffer;
            StartOffset = offset;
            Length = Math.Max(0, Math.Min(length, buffer.Length - offset));
        }

        internal byte[] Buffer { get; }

        internal int StartOffset { get; }

        public int Length { get; }

        internal byte this[int offset] => Buffer[StartOffset + offset];

        internal ushort UShort(int offset) => Bytes.ReadUShort(Buffer, StartOffset + offset, Endianity.Big);

        internal uint UInt(int offset) => Bytes.ReadUInt(Buffer, StartOffset + offset, Endianity.Big);

        /// <summary>
        /// Runs a parser and turns a malformed datagram into null.
        /// </summary>
        internal static T Parse<T>(Func<T> parse) where T : class
        {
            try
            {
                return parse();
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
            {
                return null;
            }
        }
    }

    public interface ILayer
    {
        int Length { get; }
    }

    /// <summary>
    /// One protocol layer of a packet being built.
    /// </summary>
    public abstract class Layer : ILayer
    {
        public abstract int Length { get; }

        /// <summary>
        /// Writes this layer's header; payloadLength is the length of all the layers after it.
        /// </summary>
        protected internal abstract void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer);

        /// <summary>
        /// Runs after every layer is written, for checksums over the payload.
        /// </summary>
        protected internal virtual void Finish(byte[] buffer, int offset, int payloadLength, ILayer previousLayer)
        {
        }
    }

    /// <summary>
    /// Raw bytes as the last layer.
    /// </summary>
    public sealed class PayloadLayer : Layer
    {
        public Datagram Data { get; set; }

        public override int Length => Data?.Length ?? 0;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            if (Data != null)
            {
                Array.Copy(Data.Buffer, Data.StartOffset, buffer, offset, Data.Length);
            }
        }
    }

    /// <summary>
    /// Writes layers one after the other into a packet.
    /// </summary>
    public sealed class PacketBuilder
    {
        private readonly Layer[] layers;

        public PacketBuilder(params ILayer[] layers)
        {
            this.layers = layers.Cast<Layer>().ToArray();
        }

        public PacketBuilder(IEnumerable<ILayer> layers)
            : this(layers.ToArray())
        {
        }

        public Packet Build(DateTime timestamp)
        {
            int total = layers.Sum(l => l.Length);
            var buffer = new byte[total];
            var offsets = new int[layers.Length];
            int offset = 0;
            for (int i = 0; i < layers.Length; i++)
            {
                offsets[i] = offset;
                offset += layers[i].Length;
            }
            for (int i = 0; i < layers.Length; i++)
            {
                int payload = total - offsets[i] - layers[i].Length;
                layers[i].Write(buffer, offsets[i], payload, i > 0 ? layers[i - 1] : null, i + 1 < layers.Length ? layers[i + 1] : null);
            }
            for (int i = layers.Length - 1; i >= 0; i--)
            {
                layers[i].Finish(buffer, offsets[i], total - offsets[i] - layers[i].Length, i > 0 ? layers[i - 1] : null);
            }
            return new Packet(buffer, timestamp, DataLink.Ethernet);
        }
    }

    /// <summary>
    /// Number and text helpers shared by the protocol parsers and writers.
    /// </summary>
    internal static class Bytes
    {
        public static byte[] Copy(byte[] buffer, int offset, int length)
        {
            var result = new byte[Math.Max(0, length)];
            Array.Copy(buffer, offset, result, 0, result.Length);
            return result;
        }

        public static ushort ReadUShort(byte[] b, int o, Endianity e) =>
            e == Endianity.Big ? (ushort)(b[o] << 8 | b[o + 1]) : (ushort)(b[o + 1] << 8 | b[o]);

        public static uint ReadUInt(byte[] b, int o, Endianity e) =>
            e == Endianity.Big
                ? (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3])
                : (uint)(b[o + 3] << 24 | b[o + 2] << 16 | b[o + 1] << 8 | b[o]);

        public static void Write(byte[] b, int o, ushort value, Endianity e)
        {
            if (e == Endianity.Big)
            {
                b[o] = (byte)(value >> 8);
                b[o + 1] = (byte)value;
            }
            else
            {
                b[o] = (byte)value;
                b[o + 1] = (byte)(value >> 8);
            }
        }

        public static void Write(byte[] b, int o, uint value, Endianity e)
        {
            if (e == Endianity.Big)
            {
                Write(b, o, (ushort)(value >> 16), e);
                Write(b, o + 2, (ushort)value, e);
            }
            else
            {
                Write(b, o, (ushort)value, e);
                Write(b, o + 2, (ushort)(value >> 16), e);
            }
        }

        /// <summary>
        /// Reads a fixed-size text field; trailing NUL bytes end the text.
        /// </summary>
        public static string Text(byte[] b, int o, int length)
        {
            length = Math.Max(0, Math.Min(length, b.Length - o));
            var text = System.Text.Encoding.ASCII.GetString(b, o, length);
            int nul = text.IndexOf('\0');
            return nul >= 0 ? text.Substring(0, nul) : text;
        }

        /// <summary>
        /// Writes text into a fixed-size field, padded with blanks as the I&amp;M records are.
        /// </summary>
        public static void WriteText(byte[] b, int o, string text, int length)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes((text ?? string.Empty).PadRight(length));
            Array.Copy(bytes, 0, b, o, length);
        }

        public static int Pad4(int length) => (length + 3) & ~3;

        /// <summary>
        /// Internet checksum (ones' complement sum of 16-bit words).
        /// </summary>
        public static ushort Checksum(byte[] b, int o, int length, uint initial = 0)
        {
            uint sum = initial;
            for (int i = 0; i + 1 < length; i += 2)
            {
                sum += (uint)(b[o + i] << 8 | b[o + i + 1]);
            }
            if ((length & 1) != 0)
            {
                sum += (uint)(b[o + length - 1] << 8);
            }
            while (sum >> 16 != 0)
            {
                sum = (sum & 0xFFFF) + (sum >> 16);
            }
            return (ushort)~sum;
        }
    }
}
