using Dorroro.Core.DcpManager.DcpSet.Domain;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Sets what differs from the interface: first the name, then the addresses or the DHCP client id.
    /// </summary>
    public class SetNetworkParametersState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            var parameters = context.DcpSetParameters;
            if ((parameters.NameOfStation ?? string.Empty) != (parameters.Interface.NameOfStation ?? string.Empty))
            {
                context.TransitionToState(context.StateFactory.CreateSetDeviceNameState());
            }
            else
            {
                SetAddresses(context);
            }
        }

        /// <summary>
        /// The step after the name: DHCP, new addresses or the end.
        /// </summary>
        public static void SetAddresses(DcpSetContext context)
        {
            var parameters = context.DcpSetParameters;
            var profinetInterface = parameters.Interface;
            if (parameters.UseDhcp)
            {
                context.TransitionToState(context.StateFactory.CreateSetDhcpClientIdState());
            }
            else if (parameters.IpAddress != profinetInterface.IpAddress || parameters.SubnetMask != profinetInterface.NetworkMask
                     || (parameters.Gateway ?? string.Empty) != (profinetInterface.GatewayIp ?? string.Empty))
            {
                context.TransitionToState(context.StateFactory.CreateSetIpSuiteState());
            }
            else
            {
                context.TransitionToState(context.StateFactory.CreateEndState());
            }
        }
    }
}
