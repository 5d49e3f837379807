namespace Velteza.Oms.Scanner.OmsScannerStates.Factories
{
    using Velteza.Oms.Scanner.OmsScannerStates.Domain;
    using Velteza.Oms.Scanner.OmsScannerStates.States;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.ProfiEnergy.Interfaces;

    /// <summary>
    /// Builds the scan of one controller: the read of its rack.
    /// </summary>
    public class OmsDeviceScannerStateFactory : IOmsDeviceScannerStateFactory
    {
        public OmsDeviceScannerStateFactory(IDiagnosticDataManager diagnosticDataManager, IProfiEnergyOmsScannerManager profiEnergyOmsScannerManager)
        {
            DiagnosticDataManager = diagnosticDataManager;
            ProfiEnergyOmsScannerManager = profiEnergyOmsScannerManager;
        }

        public IDiagnosticDataManager DiagnosticDataManager { get; }

        public IProfiEnergyOmsScannerManager ProfiEnergyOmsScannerManager { get; }

        /// <summary>
        /// Each call builds a new ReadRackState. The two managers are kept on the factory for
        /// callers and are not handed to the state.
        /// </summary>
        public OmsScannerState Create(IScannerDevice controller, IScannerInterface controllerInterface, OmsScannerContext context)
        {
            return new ReadRackState(controller, controllerInterface, context);
        }
    }
}
