// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using PcapDotNet.Packets.Rpc;

namespace PcapDotNet.Packets.PnioCm
{
    /// <summary>
    /// Record indexes, named after the answers that carry them. A struct rather than an enum, as
    /// callers pass its values straight where a record index (ushort) is expected.
    /// </summary>
    public struct ResponseTypes : IEquatable<ResponseTypes>
    {
        private readonly ushort index;

        private ResponseTypes(ushort index)
        {
            this.index = index;
        }

        public static readonly ResponseTypes ImRecord0Response = new ResponseTypes(0xAFF0);
        public static readonly ResponseTypes Im1 = new ResponseTypes(0xAFF1);
        public static readonly ResponseTypes Im1Record = Im1;
        public static readonly ResponseTypes ImRecord1Response = Im1;
        public static readonly ResponseTypes PNIO_CM_IM_1 = Im1;
        public static readonly ResponseTypes ReadImplicitIm1PositiveResponse = Im1;
        public static readonly ResponseTypes Im2 = new ResponseTypes(0xAFF2);
        public static readonly ResponseTypes Im2Record = Im2;
        public static readonly ResponseTypes PNIO_CM_IM_2 = Im2;
        public static readonly ResponseTypes ReadImplicitIm2PositiveResponse = Im2;
        public static readonly ResponseTypes Im3 = new ResponseTypes(0xAFF3);
        public static readonly ResponseTypes Im3Record = Im3;
        public static readonly ResponseTypes PNIO_CM_IM_3 = Im3;
        public static readonly ResponseTypes ReadImplicitIm3PositiveResponse = Im3;
        public static readonly ResponseTypes ReadImplicitIm4PositiveResponse = new ResponseTypes(0xAFF4);
        public static readonly ResponseTypes PNIO_CM_REAL_IDENT = new ResponseTypes(0xF000);
        public static readonly ResponseTypes PNIO_CM_DIAG_BUF = new ResponseTypes(0xF80C);
        public static readonly ResponseTypes ARData = new ResponseTypes(0xF820);
        public static readonly ResponseTypes ApiData = new ResponseTypes(0xF821);
        public static readonly ResponseTypes ReadImplicitPositiveResponse = new ResponseTypes(0xF840);
        public static readonly ResponseTypes PDRealData = new ResponseTypes(0xF841);
        public static readonly ResponseTypes ReadImplicitAsPositiveResponse = new ResponseTypes(0xF880);
        public static readonly ResponseTypes PDPortFODataReal = new ResponseTypes(0x8060);
        public static readonly ResponseTypes PNIO_CM_PE = new ResponseTypes(0x80A0);

        public static implicit operator ushort(ResponseTypes type) => type.index;

        public static explicit operator ResponseTypes(ushort index) => new ResponseTypes(index);

        public bool Equals(ResponseTypes other) => index == other.index;

        public override bool Equals(object obj) => obj is ResponseTypes other && Equals(other);

        public override int GetHashCode() => index;

        public override string ToString() => "0x" + index.ToString("X4");
    }

    public enum ImplicitRecord : ushort
    {
        ProfiEnergy = 0x80A0,
        DeviceDiagnostics = 0xF80C
    }

    public enum ProfinetRecordIndex : ushort
    {
        Im0Data = 0xAFF0
    }

    /// <summary>
    /// IODReadResHeader (block 0x8009): which record was read and how long it is.
    /// </summary>
    public sealed class IodReadResHeader
    {
        internal const int Size = 64;

        private IodReadResHeader(byte[] b)
        {
            Api = Bytes.ReadUInt(b, 24, Endianity.Big);
            SlotNumber = Bytes.ReadUShort(b, 28, Endianity.Big);
            SubslotNumber = Bytes.ReadUShort(b, 30, Endianity.Big);
            Index = Bytes.ReadUShort(b, 34, Endianity.Big);
            RecordDataLength = Bytes.ReadUInt(b, 36, Endianity.Big);
        }

        internal static IodReadResHeader TryParse(byte[] blocks) =>
            blocks.Length >= Size && Bytes.ReadUShort(blocks, 0, Endianity.Big) == 0x8009 ? new IodReadResHeader(blocks) : null;

        public uint Api { get; }

        public ushort SlotNumber { get; }

        public ushort SubslotNumber { get; }

        public ushort Index { get; }

        public uint RecordDataLength { get; }

        internal byte[] Data(byte[] blocks) => Bytes.Copy(blocks, Size, (int)Math.Min(RecordDataLength, (uint)(blocks.Length - Size)));

        /// <summary>
        /// Writes an IODReadResHeader or, with block type 0x8008, an IODWriteResHeader.
        /// </summary>
        internal static byte[] Write(ushort blockType, ushort seqNumber, byte[] arUuid, uint api, ushort slot, ushort subslot, ushort index, uint length)
        {
            var b = new byte[Size];
            Bytes.Write(b, 0, blockType, Endianity.Big);
            Bytes.Write(b, 2, (ushort)(Size - 4), Endianity.Big);
            b[4] = 1;
            Bytes.Write(b, 6, seqNumber, Endianity.Big);
            Array.Copy(arUuid, 0, b, 8, 16);
            Bytes.Write(b, 24, api, Endianity.Big);
            Bytes.Write(b, 28, slot, Endianity.Big);
            Bytes.Write(b, 30, subslot, Endianity.Big);
            Bytes.Write(b, 34, index, Endianity.Big);
            Bytes.Write(b, 36, length, Endianity.Big);
            return b;
        }
    }

    /// <summary>
    /// The answer of an implicit record read: status, read header, record data and the record
    /// parsed from it.
    /// </summary>
    public sealed class PnioImplicitReadResponse
    {
        private PnioImplicitReadResponse(PnioCallDatagram call)
        {
            Status = call.Status;
            ReadResHeader = IodReadResHeader.TryParse(call.Blocks);
            RecordData = ReadResHeader?.Data(call.Blocks) ?? new byte[0];
        }

        /// <summary>
        /// Null for a body that is no implicit read answer (a later fragment, for example).
        /// </summary>
        internal static PnioImplicitReadResponse TryParse(byte[] body, Endianity endianity)
        {
            var call = new PnioCallDatagram(body, endianity);
            var response = new PnioImplicitReadResponse(call);
            return response.ReadResHeader != null || call.Status.Status != 0 ? response : null;
        }

        public PnioStatus Status { get; }

        public IodReadResHeader ReadResHeader { get; }

        public byte[] RecordData { get; }

        public Im0Record Im0Record => Record(d => new Im0Record(d));

        public Im1Record Im1Record => Record(d => new Im1Record(d));

        public Im2Record Im2Record => Record(d => new Im2Record(d));

        public Im3Record Im3Record => Record(d => new Im3Record(d));

        public Im0FilterDataRecord Im0FilterDataRecord => Record(d => new Im0FilterDataRecord(d));

        public ApiDataRecord ApiDataRecord => Record(d => new ApiDataRecord(d));

        public RealIdentificationDataRecord RealIdentificationDataRecord => Record(d => new RealIdentificationDataRecord(d, ReadResHeader.Api));

        public PdRealDataRecord PdRealDataRecord => Record(d => new PdRealDataRecord(d));

        public PdPortFoDataRealRecord PdPortFoDataRealRecord => Record(d => new PdPortFoDataRealRecord(d));

        public ArDataRecord ArDataRecord => Record(d => new ArDataRecord(d));

        public DeviceDiagnosticRecord DeviceDiagnosticRecord => Record(d => new DeviceDiagnosticRecord(d));

        public AssetManagementRecord AssetManagementRecord => Record(d => new AssetManagementRecord(d));

        public PortConfigurationRecord IoLinkMasterPortConfigurationRecord => Record(d => new PortConfigurationRecord(d));

        private T Record<T>(Func<byte[], T> parse) where T : class
        {
            if (ReadResHeader == null || RecordData.Length == 0)
            {
                return null;
            }
            try
            {
                return parse(RecordData);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The body of an implicit read request: NDR array header and IODReadReqHeader (block 0x0009);
    /// the byte order follows the RPC layer before it.
    /// </summary>
    public sealed class PnioReadImplicitLayer : Layer
    {
        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public ushort Index { get; set; }

        /// <summary>
        /// The most record data the answer may carry.
        /// </summary>
        public uint RecordDataLength { get; set; }

        public ushort SeqNumber { get; set; }

        /// <summary>
        /// The AR the read addresses; null reads outside any AR.
        /// </summary>
        public string TargetArUuid { get; set; }

        public override int Length => 20 + 64;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            var e = (previousLayer as RpcLayer)?.Endianity ?? Endianity.Small;
            uint argsMaximum = 64 + RecordDataLength;
            Bytes.Write(buffer, offset, argsMaximum, e);
            Bytes.Write(buffer, offset + 4, 64u, e);
            Bytes.Write(buffer, offset + 8, argsMaximum, e);
            Bytes.Write(buffer, offset + 16, 64u, e);
            int b = offset + 20;
            Bytes.Write(buffer, b, (ushort)0x0009, Endianity.Big);
            Bytes.Write(buffer, b + 2, (ushort)60, Endianity.Big);
            buffer[b + 4] = 1;
            Bytes.Write(buffer, b + 6, SeqNumber, Endianity.Big);
            Bytes.Write(buffer, b + 24, Api, Endianity.Big);
            Bytes.Write(buffer, b + 28, Slot, Endianity.Big);
            Bytes.Write(buffer, b + 30, Subslot, Endianity.Big);
            Bytes.Write(buffer, b + 34, Index, Endianity.Big);
            Bytes.Write(buffer, b + 36, RecordDataLength, Endianity.Big);
            if (TargetArUuid != null)
            {
                new RpcObjectUuid(TargetArUuid, Endianity.Big).Write(buffer, b + 40, Endianity.Big);
            }
        }
    }

    /// <summary>
    /// An RPC body put together from the bodies of several fragments.
    /// </summary>
    public sealed class PnioMergedRpcPacketLayer : Layer
    {
        public byte[] Data { get; set; }

        public override int Length => Data?.Length ?? 0;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            Data?.CopyTo(buffer, offset);
        }
    }
}
