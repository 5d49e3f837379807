/*
 * Builds the phase chains used to exchange ProfiEnergy requests with a device, and the context
 * that starts reading its data. Each pause or sleep chain begins with a write phase that sends a
 * request frame through the shared communication manager. A read phase follows and hands the reply
 * to a data processor, then an EmptyPhase; callers receive the first phase of the chain. The
 * injected communication manager, event aggregator and state factory are shared by everything it
 * builds.
 */
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.Phases;
using Dorroro.Core.ProfiEnergy.States.Concrete;
using Dorroro.Domain;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Velteza.Common.Extensions;

namespace Dorroro.Core.ProfiEnergy.Factories
{
    internal class ReadPeDataPhaseFactory : IReadPeDataPhaseFactory
    {
        #region Private Fields

        private readonly ICommunicationManager communicationManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IPeStateFactory peStateFactory;

        #endregion

        #region Constructor

        public ReadPeDataPhaseFactory(ICommunicationManager communicationManager, IEventAggregator eventAggregator, IPeStateFactory peStateFactory)
        {
            this.communicationManager = communicationManager;
            this.eventAggregator = eventAggregator;
            this.peStateFactory = peStateFactory;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the reading context at TestIsPeSupportedState and passes along the state factory
        /// for later states and the readMeasurementData flag.
        /// </summary>
        public PeContext CreatePeReadingContext(bool readMeasurementData)
        {
            var initialState = peStateFactory.Create<TestIsPeSupportedState>();
            return new PeContext(peStateFactory, initialState, readMeasurementData);
        }

        public IPePhase EndPausePhase()
        {
            // EndPause uses a fixed request frame with no parameters.
            var endPauseWriteRequestPhase = new WriteServiceRequestPhase(communicationManager, EndPause.WriteRequest);
            endPauseWriteRequestPhase.RegisterNextPhase(new ReadServiceRequestPhase(
                                                            communicationManager,
                                                            new EndPauseDataProcessor(eventAggregator),
                                                            false)).RegisterNextPhase(new EmptyPhase());
                                                      
            return endPauseWriteRequestPhase;
        }

        public IPePhase StartPausePhase(uint pauseTime)
        {
            // The pause time is turned into bytes by the ToBytes extension and embedded in the
            // StartPause request frame.
            var writeFrame = StartPause.GetWriteRequest(pauseTime.ToBytes(false));
            var startPauseWriteRequestPhase = new WriteServiceRequestPhase(communicationManager, writeFrame);

            startPauseWriteRequestPhase.RegisterNextPhase(new ReadServiceRequestPhase(communicationManager, new StartPauseDataProcessor(eventAggregator), false))
                                      .RegisterNextPhase(new EmptyPhase());
            return startPauseWriteRequestPhase;
        }

        public IPePhase GoToSleepModePhase()
        {
            var sleepWriteRequestPhase = new WriteServiceRequestPhase(communicationManager, GoSleepMode.WriteRequest);
            // The reply goes to EmptyDataProcessor, so this chain does not change the device's
            // ProfiEnergy data.
            sleepWriteRequestPhase.RegisterNextPhase(new ReadServiceRequestPhase(communicationManager, new EmptyDataProcessor(), false))
                                 .RegisterNextPhase(new EmptyPhase());
            return sleepWriteRequestPhase;
        }

        #endregion
    }
}
