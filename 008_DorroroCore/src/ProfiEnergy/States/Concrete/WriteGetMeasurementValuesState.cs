/*
 * Requests measurement values for the ids that the device supports and the context still has to
 * read. The command is built on entry from those ids and dispatched, and a successful write leads
 * to ReadMeasurementValuesState. If there is no query-measurement service or no ids are left, the
 * read ends, as it does when the write fails.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Common.Logging;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class WriteGetMeasurementValuesState : WriteServiceRequestStateBase
    {
        /// <summary>
        /// The empty command is only a placeholder; EnterState replaces it with the built request
        /// before anything is sent.
        /// </summary>
        public WriteGetMeasurementValuesState(ICommunicationManager communicationManager) : base(communicationManager, new byte[0])
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteGetMeasurementValuesState");
            this.Context = peContext;
            if (this.Context.Device.ProfiEnergyData != null && this.Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryMeasurement))
            {
                DorroroLogger.Debug("Supported ids: " + string.Join(",", this.Context.Device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Select(m => m.Id)));
                DorroroLogger.Debug("Remaining ids: " + string.Join(",", this.Context.RemainingMeasurementIds));
                // Keeps the supported ids in their stored order and drops any that aren't still in
                // RemainingMeasurementIds. Example: supported ids 1, 2 and 3 with remaining ids 3
                // and 1 give 1 and 3.
                var idsToRead = this.Context.Device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Select(m => m.Id).ToList().Where(this.Context.RemainingMeasurementIds.Contains).ToList();
                DorroroLogger.Debug("Ids to read: " + string.Join(",", idsToRead));
                // When every supported id has already been read, nothing is sent and the read
                // ends.
                if (idsToRead.Any())
                {
                    this.Command = GetMeasurementValues.GetWriteRequest(idsToRead);
                    this.PrepareCommunicationManager();
                    this.DispatchRecord(peContext);
                }
                else
                {
                    this.TransitionToState<EndState>();
                }
            }
            else
            {
                // This extra log line tells an empty service list apart from one that simply lacks
                // a measurement query.
                if (this.Context.Device.ProfiEnergyData != null && !this.Context.Device.ProfiEnergyData.ServiceRequestIds.Any())
                {
                    DorroroLogger.Debug($"{nameof(WriteGetMeasurementValuesState)} - device.ProfiEnergyData.ServiceRequestIds is empty.");
                }
                DorroroLogger.Debug($"{nameof(WriteGetMeasurementValuesState)} - skipping this Write and Read phase because there are no ServiceRequestIds with IsQueryMeasurement");
                this.TransitionToState<EndState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            this.TransitionToState<ReadMeasurementValuesState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            this.TransitionToState<EndState>();
        }
    }
}
