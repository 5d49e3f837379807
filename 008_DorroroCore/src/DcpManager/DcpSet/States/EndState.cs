/*
 * Final state of the DCP network-parameter set sequence. When any step was not treated or not
 * confirmed, it reports exactly one failure through the context, chosen by the priority order of
 * the branches. It then marks the operation finished through SetNetworkParametersFinished, which
 * also happens when no step failed.
 */
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Dorroro.Core.Properties;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    public class EndState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            // When several failures hold at once, the order of the else-if chain decides which one
            // the user sees. A non-empty faulty parameter wins first, then an unconfirmed clone,
            // then a missing AR or treatment, then DHCP.
            if (context.IsNotTreated || !context.IsArConfirmed || !context.IsCloneConfirmed || context.DhcpIsNotTreated)
            {
                if (context.FaultyParameter != string.Empty)
                {
                    // Finishing is signalled before the report is shown in each failure branch.
                    TriggerPostProcessingActions(context);
                    context.ShowFaultyParameterInfo(context.FaultyParameter);
                }
                else if (!context.IsCloneConfirmed)
                {
                    TriggerPostProcessingActions(context);
                    // An unconfirmed clone reopens the parameters dialog instead of showing an
                    // error message.
                    context.ReopenNetworkParametersDialog();
                }
                else if (context.IsNotTreated || !context.IsArConfirmed)
                {
                    TriggerPostProcessingActions(context);
                    context.ShowCommunicationErrorInfo(
                        Resources.Error_DorroroCore_DcpManager_DcpSet_CommunicationErrorTitle,
                        Resources.Error_DorroroCore_DcpManager_DcpSet_CommunicationErrorMessage,
                        context.DcpSetParameters.SelectedDevice);
                }
                else if (context.DhcpIsNotTreated)
                {
                    TriggerPostProcessingActions(context);
                    context.ShowCommunicationErrorInfo(
                        Resources.Error_DorroroCore_DcpManager_DcpSet_CommunicationErrorTitle,
                        Resources.Error_DorroroCore_DcpManager_DhcpSet_CommunicationErrorMessage,
                        context.DcpSetParameters.SelectedDevice);
                }
            }

            // Also reached when nothing failed, so a successful run is marked finished here.
            TriggerPostProcessingActions(context);
        }

        private void TriggerPostProcessingActions(DcpSetContext context)
        {
            context.SetNetworkParametersFinished();
        }
    }
}
