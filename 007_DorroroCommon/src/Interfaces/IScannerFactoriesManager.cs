using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Manages all scanner factories.
    /// </summary>
    public interface IScannerFactoriesManager
    {
        /// <summary>
        /// Creates a "add some details" - scanner phase factory.
        /// </summary>
        IScannerPhasesFactory CreateWirelessDetailsFactory();
    }
}
