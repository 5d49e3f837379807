/*
 * Read step built with an InfoSleepModeDataProcessor, which it passes to the base read state;
 * advancing leads to WriteGetMeasurementListState, so sleep-mode info is read before the
 * measurement list is requested.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadInfoSleepModeState : ReadServiceRequestStateBase
    {
        public ReadInfoSleepModeState(ICommunicationManager communicationManager,
            InfoSleepModeDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteGetMeasurementListState>();
        }
    }
}
