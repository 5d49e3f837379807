/*
 * Implements IScannerFactoriesManager; its wireless details factory method returns null to every
 * caller.
 */
using Dorroro.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.ScannerFactories
{
    public class ScannerFactoriesManager : IScannerFactoriesManager
    {
        public IScannerPhasesFactory CreateWirelessDetailsFactory()
        {
            return null;
        }
    }
}
