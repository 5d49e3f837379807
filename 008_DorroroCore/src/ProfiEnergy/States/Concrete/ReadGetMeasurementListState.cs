/*
 * Read step built with a GetMeasurementListDataProcessor, which it passes to the base read state;
 * when it advances, control moves to WriteGetMeasurementValuesState so the measurement values are
 * requested next.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadGetMeasurementListState : ReadServiceRequestStateBase
    {
        public ReadGetMeasurementListState(ICommunicationManager communicationManager, GetMeasurementListDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WriteGetMeasurementValuesState>();
        }
    }
}
