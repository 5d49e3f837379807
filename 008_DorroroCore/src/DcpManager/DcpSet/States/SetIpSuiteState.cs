using Dorroro.Core.DcpManager.DcpSet.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Sets address, subnet mask and gateway; the interface takes them once the device confirmed.
    /// </summary>
    public class SetIpSuiteState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            var parameters = context.DcpSetParameters;
            var request = new SetIpSuiteRequestParameters
            {
                IpAddress = parameters.IpAddress,
                SubnetMask = parameters.SubnetMask,
                Gateway = parameters.Gateway,
                IsPermanent = parameters.IsPermanent
            };
            SendSet(context, request, confirmed =>
            {
                if (confirmed)
                {
                    parameters.Interface.IpAddress = parameters.IpAddress;
                    parameters.Interface.NetworkMask = parameters.SubnetMask;
                    parameters.Interface.GatewayIp = parameters.Gateway;
                }
                else
                {
                    context.IsNotTreated = true;
                }

                context.TransitionToState(context.StateFactory.CreateEndState());
            });
        }
    }
}
