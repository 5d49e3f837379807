/*
 * Writes the list-energy-saving-modes command when ProfiEnergy data is missing, or when the device
 * supports mode queries but has no supported modes stored yet. Otherwise it skips to
 * WriteGetModeState. A completed write moves to ReadListEnergySavingModesState, and a failed write
 * ends in EndState.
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
    internal class WriteListEnergySavingModesState : WriteServiceRequestStateBase
    {
        public WriteListEnergySavingModesState(ICommunicationManager communicationManager)
            : base(communicationManager, ListEnergySavingModes.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteListEnergySavingModesPhase");

            Context = peContext;

            // Null ProfiEnergy data always sends the request; a non-empty SupportedModes skips it
            // even when queries are supported.
            if (Context.Device.ProfiEnergyData == null
                || (Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryModes)
                    && !Context.Device.ProfiEnergyData.SupportedModes.Any()))
            {
                PrepareCommunicationManager();
                DispatchRecord(Context);
            }
            else
            {
                TransitionToState<WriteGetModeState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            TransitionToState<ReadListEnergySavingModesState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            TransitionToState<EndState>();
        }
    }
}
