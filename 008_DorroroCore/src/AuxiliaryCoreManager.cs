/*
 * Builds the OMS scanner manager from a chain of state factories and exposes it next to the S7
 * scanner manager, so one object serves both auxiliary core manager interfaces.
 */
using Dorroro.Common.Interfaces;

using Velteza.Common.Interfaces;
using Velteza.Oms.Scanner;
using Velteza.Oms.Scanner.OmsScannerStates.Factories;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.ProfiEnergy.Interfaces;

namespace Dorroro.Core
{
    public class AuxiliaryCoreManager : IAuxiliaryCoreManager, IScannerAuxiliaryCoreManager
    {
        public AuxiliaryCoreManager(INetworkAdaptersManager adaptersManager, IOptionsManagerV2 optionsManager, IDiagnosticDataManager diagnosticDataManager, IProfiEnergyOmsScannerManager profiEnergyOmsScannerManager, IOmsScannerManagerUtilities omsScannerManagerUtilities, IS7ScannerManager s7Manager)
        {
            // The device state factory feeds the scanner state factory, which the new OMS manager
            // then uses; OmsManager is created here, while S7Manager is kept exactly as passed in.
            var omsDeviceScannerStateFactory = new OmsDeviceScannerStateFactory(diagnosticDataManager, profiEnergyOmsScannerManager);
            var omsScannerStateFactory = new OmsScannerStateFactory(omsDeviceScannerStateFactory);
            OmsManager = new OmsScannerManager(adaptersManager, optionsManager, omsScannerManagerUtilities, omsScannerStateFactory);
            S7Manager = s7Manager;
        }

        public IOmsScannerManager OmsManager { get; set; }
        public IS7ScannerManager S7Manager { get; set; }
    }
}
