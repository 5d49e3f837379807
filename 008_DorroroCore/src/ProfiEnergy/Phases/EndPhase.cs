/*
 * Ends a reading run. Progress sends a generic release for the device under a fresh ticket, then
 * clears the device's IsReading flag. The phase ignores any successor and reports itself as
 * NextPhase, so the chain stops here.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class EndPhase : IPePhase
    {
        private readonly ICommunicationManager communicationManager;

        public EndPhase(ICommunicationManager communicationManager)
        {
            this.communicationManager = communicationManager;
        }

        public IPePhase NextPhase => this;

        public IPePhase RegisterNextPhase(IPePhase nextPhase)
        {
            return this;
        }

        public virtual void Progress(Result result, IDevice device)
        {
            this.communicationManager.SendGenericRelease(new CommunicationTicket(), device, string.Empty, 2000, false);
            device.ProfiEnergyData.IsReading = false;
        }
    }
}
