/*
 * Classifies a communication response into a FailureType by reading the PNIO status of its last
 * response packet. The checks run in a fixed order. A missing status is a package-level failure,
 * and ErrorCode1 0xB0 is a connection-level failure. Only after these can certain read requests
 * report a missing record, and every other case gives None.
 */
using Dorroro.Common.Events;
using Velteza.Common.Interfaces;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Pnio;
using PcapDotNet.Packets;
using System.Linq;
using Velteza.Network.Communication.Utilities;

namespace Dorroro.Core.CommunicationManager.Utilities
{
    public static class DomainExtensions
    {
        public static FailureType GetFailureType(this ICommunicationResponse communicationResponse)
        {
            // Last throws InvalidOperationException when Responses is empty, so a response must
            // contain at least one packet. Earlier packets are not examined.
            var packet = communicationResponse.Response.Responses.Last().Packet;
            var errorCode = packet.PnioStatus();

            if (errorCode == null)
            {
                return FailureType.PackageLevel;
            }

            if (errorCode.ErrorCode1 == 0xB0)
            {
                return FailureType.ConnectionLevel;
            }

            // Only these two record requests treat a zero status without record data as a missing
            // record; for other requests the same packet gives None.
            if (communicationResponse.Parameters is ReadDiagnosticBufferRequestParameters ||
                communicationResponse.Parameters is ReadIoLinkPortConfigurationRequestParameters)
            {
                // The read header is taken from a regular read response, or failing that from an
                // implicit read. When neither exists, the record check is skipped and the result
                // is None.
                var readHeader = packet.PnioRead()?.PnioReadRes?.ReadResHeader ?? packet.PnioCmImplicitRead()?.ReadResHeader;
                if (readHeader != null)
                {
                    if (errorCode.ErrorCode1 == 0 && readHeader.RecordDataLength == 0)
                    {
                        return FailureType.RequestedRecordNotFound;
                    }
                }
            }

            return FailureType.None;
        }
    }
}
