/*
 * Asks the communication manager for the device's AR data record. Without looking at the response,
 * it passes Ok to the next phase when the read completes, or a failure result when communication
 * fails. Device is kept so the callbacks can hand it on.
 */
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class UpdateArDataPhase : PePhaseBase
    {
        protected IDevice Device;

        public UpdateArDataPhase(ICommunicationManager communicationManager)
            : base(communicationManager)
        {
        }

        public override void Process(IDevice device)
        {
            Device = device;

            this.CommunicationManager.GetDeviceArDataRecord(Ticket, device);
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            NextPhase.Progress(Result.Ok(), Device);
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            NextPhase.Progress(Result.Fail("Read DR Fail!"), Device);
        }
    }
}
