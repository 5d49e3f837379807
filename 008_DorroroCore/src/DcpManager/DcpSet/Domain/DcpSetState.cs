using System;
using System.Linq;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.DcpManager.DcpSet.Domain
{
    /// <summary>
    /// Base of the set steps.
    /// </summary>
    public abstract class DcpSetState : IDcpSetState
    {
        public abstract void EnterState(DcpSetContext context);

        /// <summary>
        /// Sends a set request to the interface with high priority; <paramref name="answered"/> learns
        /// whether the device confirmed it (a failure, time-out or exception is no confirmation).
        /// </summary>
        protected static void SendSet(DcpSetContext context, DcpRequestParameters request, Action<bool> answered)
        {
            request.ProfinetInterface = context.DcpSetParameters.Interface;
            request.Priority = PacketPriority.High;
            request.CommunicationFinished = response => answered(response.Response.Responses.FirstOrDefault()?.Packet.GetDcpGetSetError() == DcpErrors.NO_ERROR);
            request.CommunicationFailure = p => answered(false);
            request.CommunicationTimedOut = p => answered(false);
            request.CommunicationException = e => answered(false);
            context.NetworkCoreManager.ProcessingManager.ProcessRequest(request);
        }
    }
}
