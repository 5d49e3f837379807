/*
 * Writes the identify request only while ProfiEnergyData is missing or has no service request ids.
 * Once any ids are known, it skips itself and its successor, so a device whose ids were already
 * read is not identified again.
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
    internal class WritePeIdentifyPhase : WriteServiceRequestPhase
    {
        public WritePeIdentifyPhase(ICommunicationManager communicationManager) :
            base(communicationManager,
        PeIdentify.WriteRequest) { }

        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WritePeIdentifyPhase");
            if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Any())
            {
                NextPhase.NextPhase.Progress(result, device);
            }
            else
            {
                base.Progress(result, device);
            }
        }
    }
}
