/*
 * Writes the sleep-mode info request only when ProfiEnergyData lists a sleep-mode wake-on-LAN
 * service and every supported mode is a PeSleepMode that wakes by WakeOnLan. Otherwise it skips
 * itself and its successor.
 */
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Dorroro.Domain.ProfiEnergy;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class WriteInfoSleepModePhase : WriteServiceRequestPhase
    {
        public WriteInfoSleepModePhase(ICommunicationManager communicationManager) :
            base(communicationManager, InfoSleepMode.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteInfoSleepModePhase");
            if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsInfoSleepModeWol) &&
                    device.ProfiEnergyData.SupportedModes.All(m => m is PeSleepMode sleepMode && sleepMode.WakeUpMethod == EWakeUpMethod.WakeOnLan))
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
