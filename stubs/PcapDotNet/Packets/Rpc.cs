// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Globalization;
using System.Linq;
using PcapDotNet.Packets.PnioCm;

namespace PcapDotNet.Packets.Rpc
{
    public enum RpcPacketType : byte
    {
        Request = 0,
        PingRequest = 1,
        Response = 2,
        Fault = 3,
        Working = 4,
        NoCall = 5,
        Reject = 6,
        Ack = 7,
        Cancel = 8,
        Fack = 9,
        CancelAck = 10
    }

    /// <summary>
    /// Operation numbers of the PNIO device interface; LookUp is the endpoint mapper's lookup.
    /// </summary>
    public enum RpcOperation : ushort
    {
        Connect = 0,
        Release = 1,
        Read = 2,
        LookUp = 2,
        Write = 3,
        Control = 4,
        ReadImplicit = 5,
        DceCOpReadImplicit = 5
    }

    public enum RpcByteOrder : byte
    {
        BigEndian = 0,
        LittleEndian = 1
    }

    [Flags]
    public enum DceRpcFlags1 : byte
    {
        LastFragment = 0x02,
        Fragment = 0x04,
        NoFack = 0x08,
        Maybe = 0x10,
        Idempotent = 0x20,
        Broadcast = 0x40
    }

    public sealed class RpcFlags1
    {
        internal RpcFlags1(byte value)
        {
            Value = (DceRpcFlags1)value;
        }

        internal DceRpcFlags1 Value { get; }

        public bool LastFragment => Value.HasFlag(DceRpcFlags1.LastFragment);

        public bool Fragment => Value.HasFlag(DceRpcFlags1.Fragment);

        public bool NoFack => Value.HasFlag(DceRpcFlags1.NoFack);
    }

    public sealed class RpcDataRepresentation
    {
        internal RpcDataRepresentation(byte first)
        {
            IntegerRepresentation = (RpcByteOrder)(first >> 4);
        }

        public RpcByteOrder IntegerRepresentation { get; }
    }

    /// <summary>
    /// A DCE UUID; on the wire its first three fields follow the data representation.
    /// </summary>
    public sealed class RpcObjectUuid : IEquatable<RpcObjectUuid>
    {
        private readonly byte[] bytes;

        public RpcObjectUuid(string uuid, Endianity endianity)
        {
            var hex = (uuid ?? string.Empty).Replace("-", string.Empty);
            if (hex.Length != 32)
            {
                throw new ArgumentException("Not a UUID: " + uuid, nameof(uuid));
            }
            bytes = Enumerable.Range(0, 16).Select(i => byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
            Endianity = endianity;
        }

        internal RpcObjectUuid(byte[] buffer, int offset, Endianity endianity)
        {
            bytes = Bytes.Copy(buffer, offset, 16);
            if (endianity == Endianity.Small)
            {
                Array.Reverse(bytes, 0, 4);
                Array.Reverse(bytes, 4, 2);
                Array.Reverse(bytes, 6, 2);
            }
            Endianity = endianity;
        }

        public Endianity Endianity { get; }

        public string Uuid => string.Concat(bytes.Select((b, i) => (i == 4 || i == 6 || i == 8 || i == 10 ? "-" : string.Empty) + b.ToString("x2", CultureInfo.InvariantCulture)));

        /// <summary>
        /// The last six bytes (node); for PNIO object UUIDs: instance high, instance low, device id,
        /// vendor id.
        /// </summary>
        public byte[] Data6 => Bytes.Copy(bytes, 10, 6);

        internal uint Data1 => Bytes.ReadUInt(bytes, 0, Endianity.Big);

        public void SetInstanceId(byte high, byte low)
        {
            bytes[10] = high;
            bytes[11] = low;
        }

        /// <summary>
        /// The interface kind of a PNIO interface UUID: 1 device, 2 controller, 3 supervisor.
        /// </summary>
        public int GetRole() => (int)(Data1 & 0xFF);

        internal void Write(byte[] buffer, int offset, Endianity endianity)
        {
            Array.Copy(bytes, 0, buffer, offset, 16);
            if (endianity == Endianity.Small)
            {
                Array.Reverse(buffer, offset, 4);
                Array.Reverse(buffer, offset + 4, 2);
                Array.Reverse(buffer, offset + 6, 2);
            }
        }

        public bool Equals(RpcObjectUuid other) => other != null && bytes.SequenceEqual(other.bytes);

        public override bool Equals(object obj) => Equals(obj as RpcObjectUuid);

        public override int GetHashCode() => Uuid.GetHashCode();

        public override string ToString() => Uuid;
    }

    /// <summary>
    /// The 80-byte header of a connectionless DCE-RPC message; the body is the layers after it.
    /// </summary>
    public class RpcLayer : Layer
    {
        private const string Nil = "00000000-0000-0000-0000-000000000000";

        public RpcLayer()
        {
            ObjectUuid = InterfaceUuid = ActivityUuid = Nil;
            InterfaceHint = ActivityHint = 0xFFFF;
            Endianity = Endianity.Small;
        }

        public RpcPacketType PacketType { get; set; }

        /// <summary>
        /// DceRpcFlags1 bits.
        /// </summary>
        public byte Flags1 { get; set; }

        public Endianity Endianity { get; set; }

        public string ObjectUuid { get; set; }

        public string InterfaceUuid { get; set; }

        public string ActivityUuid { get; set; }

        public uint ServerBootTime { get; set; }

        public uint InterfaceVersion { get; set; }

        public uint SequenceNum { get; set; }

        public RpcOperation OpNum { get; set; }

        public ushort InterfaceHint { get; set; }

        public ushort ActivityHint { get; set; }

        public ushort FragmentNum { get; set; }

        public byte SerialLow { get; set; }

        public override int Length => 80;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            WriteHeader(buffer, offset, payloadLength);
        }

        internal void WriteHeader(byte[] buffer, int offset, int bodyLength)
        {
            var e = Endianity;
            buffer[offset] = 4;
            buffer[offset + 1] = (byte)PacketType;
            buffer[offset + 2] = Flags1;
            buffer[offset + 4] = (byte)(e == Endianity.Small ? 0x10 : 0x00);
            new RpcObjectUuid(ObjectUuid, e).Write(buffer, offset + 8, e);
            new RpcObjectUuid(InterfaceUuid, e).Write(buffer, offset + 24, e);
            new RpcObjectUuid(ActivityUuid, e).Write(buffer, offset + 40, e);
            Bytes.Write(buffer, offset + 56, ServerBootTime, e);
            Bytes.Write(buffer, offset + 60, InterfaceVersion, e);
            Bytes.Write(buffer, offset + 64, SequenceNum, e);
            Bytes.Write(buffer, offset + 68, (ushort)OpNum, e);
            Bytes.Write(buffer, offset + 70, InterfaceHint, e);
            Bytes.Write(buffer, offset + 72, ActivityHint, e);
            Bytes.Write(buffer, offset + 74, (ushort)bodyLength, e);
            Bytes.Write(buffer, offset + 76, FragmentNum, e);
            buffer[offset + 79] = SerialLow;
        }
    }

    /// <summary>
    /// A fragment acknowledgement: the RPC header (type Fack) and its 16-byte body.
    /// </summary>
    public sealed class RpcAckLayer : RpcLayer
    {
        public RpcAckLayer()
        {
            PacketType = RpcPacketType.Fack;
            MaxTsdu = MaxFragmentSize = 1464;
        }

        public ushort WindowSize { get; set; }

        public uint MaxTsdu { get; set; }

        public uint MaxFragmentSize { get; set; }

        /// <summary>
        /// Serial number of the fragment being acknowledged.
        /// </summary>
        public ushort SerialNumber { get; set; }

        public override int Length => 96;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            WriteHeader(buffer, offset, 16);
            Bytes.Write(buffer, offset + 82, WindowSize, Endianity);
            Bytes.Write(buffer, offset + 84, MaxTsdu, Endianity);
            Bytes.Write(buffer, offset + 88, MaxFragmentSize, Endianity);
            Bytes.Write(buffer, offset + 92, SerialNumber, Endianity);
        }
    }
}
