namespace Velteza.Network.Profinet.Utilities
{
    using System.Linq;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Scanner.Domain;

    public static class PacketExtensions
    {
        /// <summary>
        /// The first block error of a DCP set response; a frame that is none reads as a
        /// communication error.
        /// </summary>
        public static DcpErrors GetDcpGetSetError(this Packet packet)
        {
            var dcp = packet?.Ethernet.Pn?.DcpGetSet;
            if (dcp == null || dcp.ServiceType != DcpServiceType.ResponseSuccess)
            {
                return DcpErrors.COMMUNICATION_ERROR;
            }

            var error = dcp.BlockResponses.FirstOrDefault(b => b.BlockError != DcpBlockError.BlockNoError);
            return error == null ? DcpErrors.NO_ERROR : (DcpErrors)error.BlockError;
        }
    }
}
