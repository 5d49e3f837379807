using Dorroro.Core.DcpManager.DcpSet.Domain;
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
            var request = new SetDhcpClientIdRequestParameters
            {
                DhcpIdentificationOption = parameters.DhcpIdentification,
                ClientId = parameters.DhcpClientId,
                IsPermanent = parameters.IsPermanent
            };
            SendSet(context, request, confirmed =>
            {
                context.DhcpIsNotTreated = !confirmed;
                context.TransitionToState(context.StateFactory.CreateEndState());
            });
        }
    }
}
