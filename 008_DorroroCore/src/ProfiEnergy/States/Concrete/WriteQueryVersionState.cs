/*
 * Writes the query-version command when ProfiEnergy data is missing, or when the device supports
 * version queries and no Version is stored. A completed write leads to ReadQueryVersionState, and
 * a failed one to EndState. When the version is already known or queries are unsupported, it moves
 * on to WriteListEnergySavingModesState without sending anything.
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
    internal class WriteQueryVersionState : WriteServiceRequestStateBase
    {
        public WriteQueryVersionState(ICommunicationManager communicationManager)
            : base(communicationManager, QueryVersion.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteQueryVersionState");

            Context = peContext;

            // Example: IsQueryVersion present and Version null sends the request, while a stored
            // Version skips it even when queries are supported.
            if (Context.Device.ProfiEnergyData == null 
                || (Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryVersion) 
                    && Context.Device.ProfiEnergyData.Version == null))
            {
                PrepareCommunicationManager();
                DispatchRecord(Context);
            }
            else
            {
                TransitionToState<WriteListEnergySavingModesState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            TransitionToState<ReadQueryVersionState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            TransitionToState<EndState>();
        }
    }
}
