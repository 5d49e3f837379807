// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using PcapDotNet.Packets.Epm;
using PcapDotNet.Packets.Rpc;

namespace PcapDotNet.Packets.PnioCm
{
    /// <summary>
    /// A connectionless DCE-RPC message (80-byte header and body) with the PNIO and endpoint
    /// mapper calls it carries.
    /// </summary>
    public sealed class RpcDatagram : Datagram
    {
        internal const string PnioInterfaceSuffix = "-6c97-11d1-8271-00a02442df7d";

        private PnioImplicitReadResponse implicitRead;
        private PnioRead read;
        private EpmDatagram epm;

        private RpcDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
        }

        internal static RpcDatagram TryParse(byte[] buffer, int offset, int length)
        {
            if (length < 80 || buffer[offset] != 4 || buffer[offset + 1] > 10)
            {
                return null;
            }
            return new RpcDatagram(buffer, offset, length);
        }

        public RpcPacketType PacketType => (RpcPacketType)this[1];

        public RpcFlags1 Flags1 => new RpcFlags1(this[2]);

        public RpcDataRepresentation DataRepresentation => new RpcDataRepresentation(this[4]);

        internal Endianity Endianity => (this[4] >> 4) == 0 ? Endianity.Big : Endianity.Small;

        public RpcObjectUuid ObjectUuid => new RpcObjectUuid(Buffer, StartOffset + 8, Endianity);

        public RpcObjectUuid Interface => new RpcObjectUuid(Buffer, StartOffset + 24, Endianity);

        internal RpcObjectUuid Activity => new RpcObjectUuid(Buffer, StartOffset + 40, Endianity);

        internal uint InterfaceVersion => Number(60);

        public uint SequenceNum => Number(64);

        public RpcOperation OpNum => (RpcOperation)Bytes.ReadUShort(Buffer, StartOffset + 68, Endianity);

        public ushort FragmentNum => Bytes.ReadUShort(Buffer, StartOffset + 76, Endianity);

        public byte SerialLow => this[79];

        /// <summary>
        /// The body after the header, as long as the fragment length says.
        /// </summary>
        public byte[] Payload => Bytes.Copy(Buffer, StartOffset + 80, Math.Min(Length - 80, Bytes.ReadUShort(Buffer, StartOffset + 74, Endianity)));

        internal bool IsPnio => Interface.Uuid.StartsWith("dea0000", StringComparison.Ordinal) && Interface.Uuid.EndsWith(PnioInterfaceSuffix, StringComparison.Ordinal);

        /// <summary>
        /// A PNIO answer whose body starts here; later fragments only continue a body.
        /// </summary>
        private bool IsPnioResponse(RpcOperation operation) => PacketType == RpcPacketType.Response && IsPnio && OpNum == operation && FragmentNum == 0;

        public PnioImplicitReadResponse PnioCmImplicitRead =>
            implicitRead ?? (implicitRead = IsPnioResponse(RpcOperation.ReadImplicit) ? Parse(() => PnioImplicitReadResponse.TryParse(Payload, Endianity)) : null);

        public PnioCallDatagram PnioConnect => IsPnioResponse(RpcOperation.Connect) ? Parse(() => new PnioCallDatagram(Payload, Endianity)) : null;

        public PnioCallDatagram PnioRelease => IsPnioResponse(RpcOperation.Release) ? Parse(() => new PnioCallDatagram(Payload, Endianity)) : null;

        public PnioRead PnioRead => read ?? (read = IsPnioResponse(RpcOperation.Read) ? Parse(() => new PnioRead(Payload, Endianity)) : null);

        public PnioWrite PnioWrite => IsPnioResponse(RpcOperation.Write) ? Parse(() => new PnioWrite(Payload, Endianity)) : null;

        public PnioCallDatagram PnioControl => IsPnioResponse(RpcOperation.Control) ? Parse(() => new PnioCallDatagram(Payload, Endianity)) : null;

        public EpmDatagram Epm => epm ?? (epm = Interface.Uuid == EpmDatagram.InterfaceUuid ? Parse(() => new EpmDatagram(this)) : null);

        private uint Number(int offset) => Bytes.ReadUInt(Buffer, StartOffset + offset, Endianity);
    }

    /// <summary>
    /// PNIOStatus: error code, decode, code 1 and code 2; all zero means success.
    /// </summary>
    public sealed class PnioStatus
    {
        internal PnioStatus(byte[] data, int offset)
        {
            ErrorCode = data[offset];
            ErrorDecode = data[offset + 1];
            ErrorCode1 = data[offset + 2];
            ErrorCode2 = data[offset + 3];
        }

        public byte ErrorCode { get; }

        public byte ErrorDecode { get; }

        public byte ErrorCode1 { get; }

        public byte ErrorCode2 { get; }

        public uint Status => (uint)(ErrorCode << 24 | ErrorDecode << 16 | ErrorCode1 << 8 | ErrorCode2);
    }

    /// <summary>
    /// The answer of a PNIO call: the NDR header (PNIOStatus, args length, array header) and the
    /// blocks after it.
    /// </summary>
    public class PnioCallDatagram
    {
        internal PnioCallDatagram(byte[] body, Endianity endianity)
        {
            if (body.Length < 20)
            {
                throw new ArgumentException("PNIO call body too short");
            }
            Status = new PnioStatus(body, 0);
            int argsLength = (int)Math.Min(Bytes.ReadUInt(body, 4, endianity), (uint)(body.Length - 20));
            Blocks = Bytes.Copy(body, 20, argsLength);
        }

        public PnioStatus Status { get; }

        internal byte[] Blocks { get; }
    }

    public sealed class PnioReadRes
    {
        internal PnioReadRes(IodReadResHeader header, byte[] data)
        {
            ReadResHeader = header;
            Values = new List<byte[]> { data };
        }

        public IodReadResHeader ReadResHeader { get; }

        /// <summary>
        /// The record data read.
        /// </summary>
        public IList<byte[]> Values { get; }
    }

    /// <summary>
    /// The answer of an explicit record read.
    /// </summary>
    public sealed class PnioRead : PnioCallDatagram
    {
        internal PnioRead(byte[] body, Endianity endianity)
            : base(body, endianity)
        {
            var header = IodReadResHeader.TryParse(Blocks);
            if (header != null)
            {
                PnioReadRes = new PnioReadRes(header, header.Data(Blocks));
            }
        }

        public PnioReadRes PnioReadRes { get; }
    }

    /// <summary>
    /// IODWriteResHeader (block 0x8008): which record was written.
    /// </summary>
    public sealed class PnioWriteResHeader
    {
        internal PnioWriteResHeader(byte[] b, int offset)
        {
            SlotNumber = Bytes.ReadUShort(b, offset + 28, Endianity.Big);
            SubslotNumber = Bytes.ReadUShort(b, offset + 30, Endianity.Big);
            Index = Bytes.ReadUShort(b, offset + 34, Endianity.Big);
        }

        public ushort SlotNumber { get; }

        public ushort SubslotNumber { get; }

        public ushort Index { get; }
    }

    /// <summary>
    /// The answer of a record write: one write header for each record written.
    /// </summary>
    public sealed class PnioWrite : PnioCallDatagram
    {
        internal PnioWrite(byte[] body, Endianity endianity)
            : base(body, endianity)
        {
            for (int offset = 0; offset + IodReadResHeader.Size <= Blocks.Length && Bytes.ReadUShort(Blocks, offset, Endianity.Big) == 0x8008;
                offset += Bytes.ReadUShort(Blocks, offset + 2, Endianity.Big) + 4)
            {
                PnioWriteRes.Add(new PnioWriteResHeader(Blocks, offset));
            }
        }

        public IList<PnioWriteResHeader> PnioWriteRes { get; } = new List<PnioWriteResHeader>();
    }
}
