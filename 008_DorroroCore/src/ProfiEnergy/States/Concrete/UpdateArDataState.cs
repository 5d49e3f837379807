/*
 * Requests the device's AR data record. On success it moves on to WritePeIdentifyState and on
 * failure to EndState.
 */
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class UpdateArDataState : PeStateBase
    {
        public UpdateArDataState(ICommunicationManager communicationManager) : base(communicationManager)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("UpdateArDataState");
            this.Context = peContext;
            // Prepared before the request goes out with this state's Ticket, which the reply is
            // tied to.
            this.PrepareCommunicationManager();
            this.CommunicationManager.GetDeviceArDataRecord(this.Ticket, peContext.Device);
        }

        /// <summary>
        /// The response isn't inspected here; completion alone moves the read forward.
        /// </summary>
        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            this.TransitionToState<WritePeIdentifyState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            this.TransitionToState<EndState>();
        }
    }
}
