/*
 * Supplies the read-wireless-details phase by passing SnmpActiveDevices.None and a null second
 * argument to the given phase factory.
 */
namespace Dorroro.Core.ScannerFactories
{
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Factory for wireless details phases.
    /// </summary>
    public class WirelessDetailsPhaseFactory : IScannerPhasesFactory
    {
        /// <inheritdoc/>
        public IScannerDomainPhase Create(IScannerDomainPhaseFactory phasesFactory)
        {
            return phasesFactory.CreateReadWirelessDetailsPhase(SnmpActiveDevices.None, null);
        }
    }
}
