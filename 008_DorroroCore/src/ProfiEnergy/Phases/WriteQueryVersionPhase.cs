/*
 * Writes the version query when ProfiEnergyData is missing, or when a query-version service is
 * listed and no version has been stored yet. Otherwise it skips itself and its successor.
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
    internal class WriteQueryVersionPhase : WriteServiceRequestPhase
    {
        public WriteQueryVersionPhase(ICommunicationManager communicationManager) :
            base(communicationManager, QueryVersion.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteQueryVersionPhase");
            // Because && binds before ||, the version check applies only when ProfiEnergyData
            // exists.
            if (device.ProfiEnergyData == null || device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryVersion) &&
                    device.ProfiEnergyData.Version == null)
            {
                base.Progress(result, device);
            }
            else
            {
                NextPhase.NextPhase.Progress(result, device);
            }
        }
    }
}
