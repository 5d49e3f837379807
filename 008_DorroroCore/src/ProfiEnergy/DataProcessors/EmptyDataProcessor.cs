/*
 * Handles a ProfiEnergy response by ignoring it: Process changes neither the bytes nor the device.
 */
using Dorroro.Core.ProfiEnergy.Interfaces;
using Dorroro.Domain;

namespace Dorroro.Core.ProfiEnergy.DataProcessors
{
    internal class EmptyDataProcessor : IPeDataProcessor
    {
        #region Public Methods

        public void Process(byte[] data, IDevice device)
        {
        }

        #endregion
    }
}
