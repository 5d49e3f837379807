using Dorroro.Core.DcpManager.DcpReset.Domain;
using Dorroro.Core.Properties;

namespace Dorroro.Core.DcpManager.DcpReset.States
{
    /// <summary>
    /// Asks once before devices with open application relations are reset; without consent
    /// nothing is reset.
    /// </summary>
    public class TreatActiveArDevicesState : IDcpResetState
    {
        public void EnterState(DcpResetContext context)
        {
            // Without active ARs no question is asked and IsArConfirmed keeps its current value.
            if (context.ActiveArDevices.Count > 0)
            {
                context.IsArConfirmed = context.ConfirmActiveArReset(
                    Resources.Msg_DorroroCore_DcpResetNetworkParameters_TreatActiveArDevicesState_ConfirmReset_Title,
                    Resources.Msg_DorroroCore_DcpResetNetworkParameters_TreatActiveArDevicesState_ConfirmReset_Message);
            }

            // Declining ends the run with no device reset and none listed as not treated.
            context.TransitionToState(context.IsArConfirmed
                ? (IDcpResetState)context.StateFactory.CreateResetNetworkParametersState()
                : context.StateFactory.CreateEndState());
        }
    }
}
