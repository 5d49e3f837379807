/*
 * Writes the PEM status command when ProfiEnergy data is missing or any service request id is
 * flagged IsPemStatus, then reads the answer in ReadPemStatusState. Otherwise it passes on to
 * WriteInfoSleepModeState without a request. A failed write ends in EndState.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class WritePemStatusState : WriteServiceRequestStateBase
    {
        public WritePemStatusState(ICommunicationManager communicationManager)
            : base(communicationManager, PemStatus.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WritePemStatusState");

            Context = peContext;

            // Unlike the version and modes checks, no stored value suppresses this request, so a
            // device advertising PEM status is asked on each entry.
            if (Context.Device.ProfiEnergyData == null || Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsPemStatus))
            {
                PrepareCommunicationManager();
                DispatchRecord(peContext);
            }
            else
            {
                TransitionToState<WriteInfoSleepModeState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            TransitionToState<ReadPemStatusState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            TransitionToState<EndState>();
        }
    }
}
