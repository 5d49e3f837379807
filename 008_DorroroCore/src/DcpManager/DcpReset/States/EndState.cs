using Dorroro.Core.DcpManager.DcpReset.Domain;
using Dorroro.Core.Properties;

namespace Dorroro.Core.DcpManager.DcpReset.States
{
    /// <summary>
    /// Names the devices that were not reset, then reports the end.
    /// </summary>
    public class EndState : IDcpResetState
    {
        public void EnterState(DcpResetContext context)
        {
            // The error is shown only when some device did not confirm its reset.
            if (context.NotTreatedDevices.Count > 0)
            {
                context.ShowCommunicationErrorInfo(
                    Resources.Error_DorroroCore_DcpManager_DcpReset_CommunicationErrorTitle,
                    Resources.Error_DorroroCore_DcpManager_DcpReset_CommunicationErrorMessage,
                    context.NotTreatedDevices);
            }

            // Finished is always reported, also after errors or a declined confirmation.
            context.ResetNetworkParametersFinished();
        }
    }
}
