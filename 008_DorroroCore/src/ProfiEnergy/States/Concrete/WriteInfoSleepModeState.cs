/*
 * Writes the info-sleep-mode command only when the device's ProfiEnergy data exists, some service
 * request id is flagged IsInfoSleepModeWol, and no supported mode carries a wake-up method.
 * Otherwise it goes straight to WriteGetMeasurementListState without a request. A completed write
 * leads to ReadInfoSleepModeState, and a failed write to EndState.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Domain.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class WriteInfoSleepModeState : WriteServiceRequestStateBase
    {
        public WriteInfoSleepModeState(ICommunicationManager communicationManager)
            : base(communicationManager, InfoSleepMode.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteInfoSleepModeState");

            Context = peContext;

            if (Context.Device.ProfiEnergyData != null
                && Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsInfoSleepModeWol)
                && Context.Device.ProfiEnergyData.SupportedModes.All(m => ((m as PeSleepMode)?.WakeUpMethod ?? PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums.EWakeUpMethod.None) == PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums.EWakeUpMethod.None))
            {
                PrepareCommunicationManager();
                DispatchRecord(peContext);
            }
            else
            {
                // No request is sent on this path, so this state registers no handlers.
                TransitionToState<WriteGetMeasurementListState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            TransitionToState<ReadInfoSleepModeState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            TransitionToState<EndState>();
        }
    }
}
