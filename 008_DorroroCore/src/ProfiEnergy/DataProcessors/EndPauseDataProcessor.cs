/*
 * Handles an EndPause response without reading the bytes or changing the device; the constructor
 * keeps the event aggregator handed in by the phase factory below.
 */
using Prism.Events;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class EndPauseDataProcessor : IPeDataProcessor
    {
        #region Private Fields

        private readonly IEventAggregator eventAggregator;

        #endregion

        #region Constructor

        public EndPauseDataProcessor(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        #endregion

        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
        }

        #endregion
    }
}
