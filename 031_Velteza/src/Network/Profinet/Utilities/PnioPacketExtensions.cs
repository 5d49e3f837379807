namespace Velteza.Network.Profinet.Utilities
{
    using PcapDotNet.Packets;

    using Velteza.Network.Communication.Utilities;

    /// <summary>
    /// The answer of a record read or write over an AR: its PNIO status and the record data read.
    /// </summary>
    public class PnioRecordResponse
    {
        public uint Status { get; set; }

        public byte[] RecordData { get; set; } = new byte[0];
    }

    public static class PnioPacketExtensions
    {
        /// <summary>
        /// The record data of a read answer; empty for any other frame.
        /// </summary>
        public static PnioRecordResponse PnioReadResponse(this Packet packet)
        {
            var read = packet.RpcDatagram()?.PnioRead;
            return new PnioRecordResponse
            {
                Status = read?.Status.Status ?? 0,
                RecordData = read?.PnioReadRes?.Values[0] ?? new byte[0]
            };
        }

        /// <summary>
        /// The PNIO status of a write answer.
        /// </summary>
        public static PnioRecordResponse PnioWriteStatus(this Packet packet)
        {
            return new PnioRecordResponse { Status = packet.RpcDatagram()?.PnioWrite?.Status.Status ?? 0 };
        }
    }
}
