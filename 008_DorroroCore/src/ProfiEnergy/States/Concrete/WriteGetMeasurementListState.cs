/*
 * Writes the GetMeasurementList request only when the caller asked for measurement data, the
 * device offers a query-measurement service and no supported measurement ids are stored yet. A
 * successful write leads to ReadGetMeasurementListState, and a failed write ends the read. When
 * the list is already known or the service is missing, it skips ahead to
 * WriteGetMeasurementValuesState.
 */
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using System.Linq;
using Dorroro.Common.Logging;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class WriteGetMeasurementListState : WriteServiceRequestStateBase
    {
        /// <summary>
        /// The command is fixed for this state, unlike the value and mode writers that build theirs
        /// on entry.
        /// </summary>
        public WriteGetMeasurementListState(ICommunicationManager communicationManager) : 
            base(communicationManager, GetMeasurementList.WriteRequest)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteGetMeasurementListState");
            this.Context = peContext;
            // This flag comes from readMeasurementData in ReadData; when it is false the read ends
            // here without any measurement states.
            if (!this.Context.ReadMeasurementData)
            {
                this.TransitionToState<EndState>();
                return;
            }

            // Since the ids are cached on the device, the list is fetched only once. A later read
            // that finds ids already stored goes straight to fetching values. A null
            // ProfiEnergyData also takes the skip path.
            if (this.Context.Device.ProfiEnergyData != null &&
                this.Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryMeasurement) && 
                !this.Context.Device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Any())
            {
                this.PrepareCommunicationManager();
                this.DispatchRecord(peContext);
            }
            else
            {
                DorroroLogger.Debug(
                    $"WriteGetMeasurementListPhase - Skipping because {nameof(this.Context.Device.ProfiEnergyData.Measurement.SupportedMeasurementIds)} were already read or device is not supporting QueryManagement.");
                this.TransitionToState<WriteGetMeasurementValuesState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            this.TransitionToState<ReadGetMeasurementListState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            // Any write failure ends the whole read, not just this step.
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            this.TransitionToState<EndState>();
        }
    }
}
