/*
 * Read step built with a ListOfModesDataProcessor, which it passes to the base read state;
 * advancing leads to WriteGetModeState, after which ReadGetModeState may repeat GetMode until
 * every flagged mode has its type.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadListEnergySavingModesState : ReadServiceRequestStateBase
    {
        public ReadListEnergySavingModesState(ICommunicationManager communicationManager,
            ListOfModesDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteGetModeState>();
        }
    }
}
