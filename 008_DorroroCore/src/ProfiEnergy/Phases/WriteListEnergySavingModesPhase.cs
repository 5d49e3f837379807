/*
 * Writes the request that lists energy-saving modes when no modes are known yet for a device that
 * offers the query-modes service. Otherwise it skips itself and the phase that follows.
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
    internal class WriteListEnergySavingModesPhase : WriteServiceRequestPhase
    {
        public WriteListEnergySavingModesPhase(ICommunicationManager communicationManager) :
            base(
                communicationManager,
                ListEnergySavingModes.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteListEnergySavingModesPhase");
            // && binds tighter than ||, so a null ProfiEnergyData alone is enough to write, and
            // the two mode checks apply only when ProfiEnergyData exists.
            if (device.ProfiEnergyData == null || device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryModes) &&
                    !device.ProfiEnergyData.SupportedModes.Any())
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
