using System.Linq;
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Hands the address over to DHCP with the chosen client identification.
    /// </summary>
    public class SetDhcpClientIdState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            var parameters = context.DcpSetParameters;
            context.NetworkCoreManager.ProcessingManager.ProcessRequest(new SetDhcpClientIdRequestParameters
            {
                ProfinetInterface = parameters.Interface,
                DhcpIdentificationOption = parameters.DhcpIdentification,
                ClientId = parameters.DhcpClientId,
                IsPermanent = parameters.IsPermanent,
                Priority = PacketPriority.High,
                CommunicationFinished = response =>
                {
                    context.DhcpIsNotTreated = response.Response.Responses.FirstOrDefault()?.Packet.GetDcpGetSetError() != DcpErrors.NO_ERROR;
                    context.TransitionToState(context.StateFactory.CreateEndState());
                },
                CommunicationFailure = p => Failed(context),
                CommunicationTimedOut = p => Failed(context),
                CommunicationException = e => Failed(context)
            });
        }

        private static void Failed(DcpSetContext context)
        {
            context.DhcpIsNotTreated = true;
            context.TransitionToState(context.StateFactory.CreateEndState());
        }
    }
}
