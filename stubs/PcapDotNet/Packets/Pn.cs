// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.PnDcp;

namespace PcapDotNet.Packets.Pn
{
    /// <summary>
    /// PROFINET frame ids of the DCP services: get/set (0xFEFD), identify request (0xFEFE) and
    /// identify response (0xFEFF).
    /// </summary>
    public enum PnioFrameId : ushort
    {
        None = 0,
        Alarm = 0xFEFD,
        DCPGetOrSet = 0xFEFD,
        Ident = 0xFEFE,
        DCPIdentifyOrHello = 0xFEFF
    }

    /// <summary>
    /// A PROFINET real-time frame: the frame id and the DCP message behind it.
    /// </summary>
    public sealed class PnDatagram : Datagram
    {
        private PnDcpDatagram dcp;

        internal PnDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
            if (Length < 2)
            {
                throw new System.ArgumentException("PROFINET frame too short");
            }
        }

        public PnioFrameId FrameId => (PnioFrameId)UShort(0);

        public PnDcpDatagram DcpGetSet => FrameId == PnioFrameId.DCPGetOrSet ? Dcp : null;

        public PnDcpDatagram DcpIdentReq => FrameId == PnioFrameId.Ident ? Dcp : null;

        public PnDcpDatagram DcpIdentRes => FrameId == PnioFrameId.DCPIdentifyOrHello ? Dcp : null;

        private PnDcpDatagram Dcp => dcp ?? (dcp = Parse(() => new PnDcpDatagram(Buffer, StartOffset + 2, Length - 2)));
    }

    public sealed class PnLayer : Layer, IEthernetNextLayer
    {
        public PnioFrameId FrameId { get; set; }

        public override int Length => 2;

        EthernetType IEthernetNextLayer.PreviousLayerEtherType => EthernetType.Profinet;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            Bytes.Write(buffer, offset, (ushort)FrameId, Endianity.Big);
        }
    }
}
