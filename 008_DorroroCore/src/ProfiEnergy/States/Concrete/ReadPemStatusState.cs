/*
 * Read step built with a PemStatusDataProcessor, which it passes to the base read state; it is
 * reached from ReadGetModeState, and advancing leads to WriteInfoSleepModeState.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadPemStatusState : ReadServiceRequestStateBase
    {
        public ReadPemStatusState(ICommunicationManager communicationManager, PemStatusDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteInfoSleepModeState>();
        }
    }
}
