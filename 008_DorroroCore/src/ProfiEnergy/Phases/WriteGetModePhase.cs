/*
 * Writes a get-mode request for one energy-saving or sleep mode whose details have not been read
 * yet, so each pass through the chain asks for only one mode. It needs ProfiEnergyData with a
 * query-modes service. Without that, or when every mode already has its details, it skips itself
 * and its successor.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class WriteGetModePhase : WriteServiceRequestPhase
    {
        public WriteGetModePhase(ICommunicationManager communicationManager)
            :
                base(communicationManager, new byte[0]) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteGetModePhase");
            if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryModes))
            {
                // A mode still needs reading when it is flagged as saving or sleep but is not yet
                // the matching detailed type; with a plain saving mode A and a PeSleepMode B, only
                // A is chosen.
                var modesToRead =
                    device.ProfiEnergyData.SupportedModes.Where(
                        m =>
                            (m.IsSavingEnergyMode && !(m is PeEnergySavingMode))
                            ||
                            (m.IsSleepMode && !(m is PeSleepMode))).ToList();

                if (modesToRead.Any())
                {
                    Command = GetMode.GetWriteRequest(modesToRead.First().Value);
                    base.Progress(result, device);
                }
                else
                {
                    NextPhase.NextPhase.Progress(result, device);
                }
            }
            else
            {
                NextPhase.NextPhase.Progress(result, device);
            }
        }
    }
}
