/*
 * Writes the PEM status request when ProfiEnergyData is missing or lists a PEM-status service;
 * otherwise it skips itself and the phase after it. Unlike the version and mode checks, it does
 * not look at values read earlier, so it writes on every pass that reaches it.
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
    internal class WritePemStatusPhase : WriteServiceRequestPhase
    {
        public WritePemStatusPhase(ICommunicationManager communicationManager) :
            base(communicationManager, PemStatus.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WritePemStatusPhase");
            if (device.ProfiEnergyData == null || device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsPemStatus))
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
