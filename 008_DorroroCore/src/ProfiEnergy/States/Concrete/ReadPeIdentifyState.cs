/*
 * Read step built with a PeIdentifyDataProcessor, which it passes to the base read state;
 * advancing leads to WriteQueryVersionState, the next request in this sequence.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadPeIdentifyState : ReadServiceRequestStateBase
    {
        public ReadPeIdentifyState(ICommunicationManager communicationManager,
            PeIdentifyDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteQueryVersionState>();
        }
    }
}
