/*
 * Sends the PE identify command only while the device has no known service request ids, then moves
 * to ReadPeIdentifyState. Ids already present skip straight to WriteQueryVersionState without a
 * request. A failed write ends in EndState.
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
    internal class WritePeIdentifyState : WriteServiceRequestStateBase
    {
        public WritePeIdentifyState(ICommunicationManager communicationManager)
            : base(communicationManager, PeIdentify.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WritePeIdentifyState");

            Context = peContext;

            // Example: ProfiEnergyData with two service request ids skips the write, while null
            // data or an empty id list sends it.
            if (peContext.Device.ProfiEnergyData != null && peContext.Device.ProfiEnergyData.ServiceRequestIds.Any())
            {
                TransitionToState<WriteQueryVersionState>();
            }
            else
            {
                PrepareCommunicationManager();
                DispatchRecord(peContext);
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            TransitionToState<ReadPeIdentifyState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            TransitionToState<EndState>();
        }
    }
}
