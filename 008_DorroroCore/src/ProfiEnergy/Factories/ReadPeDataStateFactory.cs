/*
 * Builds the context for reading ProfiEnergy data from a device. The context starts in
 * TestIsPeSupportedState and receives the same state factory, so it can resolve every later state
 * the same way.
 */
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Core.ProfiEnergy.States.Concrete;

namespace Dorroro.Core.ProfiEnergy.Factories
{
    internal class ReadPeDataStateFactory : IReadPeDataStateFactory
    {
        private readonly IPeStateFactory peStateFactory;

        public ReadPeDataStateFactory(IPeStateFactory peStateFactory)
        {
            this.peStateFactory = peStateFactory;
        }

        public PeContext CreatePeReadingContext(bool readMeasurementData)
        {
            return new PeContext(peStateFactory, peStateFactory.Create<TestIsPeSupportedState>(), readMeasurementData);
        }
    }
}
