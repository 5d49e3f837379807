using Dorroro.Core.DcpManager.DcpSet.Domain;
using Dorroro.Core.Properties;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Asks before an interface with open application relations is set: its controller loses it.
    /// </summary>
    public class TreatActiveArDevicesState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            if (context.ActiveArCount > 0)
            {
                context.IsArConfirmed = context.RequestParameters.ConfirmActiveArSet(
                    Resources.Msg_DorroroCore_DcpResetNetworkParameters_TreatActiveArDevicesState_ConfirmReset_Title,
                    Resources.Msg_DorroroCore_DcpResetNetworkParameters_TreatActiveArDevicesState_ConfirmReset_Message);
            }

            context.TransitionToState(context.IsArConfirmed
                ? (IDcpSetState)context.StateFactory.CreateSetNetworkParametersState()
                : context.StateFactory.CreateEndState());
        }
    }
}
