/*
 * Writes the request for the device's measurement list only when ProfiEnergyData exists, a
 * query-measurement service is listed and no supported measurement ids are known yet, so a device
 * with ids already read is not asked again. Otherwise it skips its own request and the phase right
 * after it.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class WriteGetMeasurementListPhase : WriteServiceRequestPhase
    {
        public WriteGetMeasurementListPhase(ICommunicationManager communicationManager) :
            base(communicationManager, GetMeasurementList.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteGetMeasurementListPhase");
            if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryMeasurement) &&
                    !device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Any())
            {
                base.Progress(result, device);
            }
            else
            {
                DorroroLogger.Debug(
                    "WriteGetMeasurementListPhase - Skipping because SupportedMeasurementIds were already read or device is not supporting QueryManagement.");
                // Jumps two phases ahead and passes the incoming result on unchanged.
                NextPhase.NextPhase.Progress(result, device);
            }
        }
    }
}
