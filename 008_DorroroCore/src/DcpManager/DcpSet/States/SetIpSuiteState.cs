using System.Linq;
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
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
            context.NetworkCoreManager.ProcessingManager.ProcessRequest(new SetIpSuiteRequestParameters
            {
                ProfinetInterface = parameters.Interface,
                IpAddress = parameters.IpAddress,
                SubnetMask = parameters.SubnetMask,
                Gateway = parameters.Gateway,
                IsPermanent = parameters.IsPermanent,
                Priority = PacketPriority.High,
                CommunicationFinished = response =>
                {
                    if (response.Response.Responses.FirstOrDefault()?.Packet.GetDcpGetSetError() == DcpErrors.NO_ERROR)
                    {
                        parameters.Interface.IpAddress = parameters.IpAddress;
                        parameters.Interface.NetworkMask = parameters.SubnetMask;
                        parameters.Interface.GatewayIp = parameters.Gateway;
                    }
                    else
                    {
                        context.IsNotTreated = true;
                    }

                    End(context);
                },
                CommunicationFailure = p => Failed(context),
                CommunicationTimedOut = p => Failed(context),
                CommunicationException = e => Failed(context)
            });
        }

        private static void Failed(DcpSetContext context)
        {
            context.IsNotTreated = true;
            End(context);
        }

        private static void End(DcpSetContext context)
        {
            context.TransitionToState(context.StateFactory.CreateEndState());
        }
    }
}
