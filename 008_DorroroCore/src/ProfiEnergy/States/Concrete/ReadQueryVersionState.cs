/*
 * Read step built with a VersionDataProcessor, which it passes to the base read state; advancing
 * leads to WriteListEnergySavingModesState, placing the version query between identification and
 * the mode list.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadQueryVersionState : ReadServiceRequestStateBase
    {
        public ReadQueryVersionState(ICommunicationManager communicationManager,
            VersionDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteListEnergySavingModesState>();
        }
    }
}
