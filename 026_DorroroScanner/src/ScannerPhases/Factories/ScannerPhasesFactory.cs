/*
 * Builds the phase sequence for IP and non-IP scans as a loop that starts and ends at the stopped
 * phase. The layout matches the IP-forwarding factory, but EPM is read before controllers are
 * identified, and topology and details are read once, with no SNMP device selection passed. There
 * is also no IP-forwarding device identification phase. Optional phases are gated by PhaseFilter
 * lambdas that read boolean options when the filter is invoked.
 */
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
    /// <summary>
    /// Creates the Scanners phase sequence for IP and non-IP scanners
    /// </summary>
    public class ScannerPhasesFactory : IScannerPhasesFactory
    {
        /// <summary>
        /// Used only by the filter lambdas, so the option values are read at run time.
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScannerPhasesFactory"/> class.
        /// </summary>
        /// <param name="optionsManager">The options manager</param>
        public ScannerPhasesFactory(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
        }

        public IScannerDomainPhase Create(IScannerDomainPhaseFactory phasesFactory)
        {
            var stoppedPhase = phasesFactory.CreateStoppedPhase();

            // The phases are registered in the listed order, and registering stoppedPhase again at
            // the end sends the idle phase back to the start.
            stoppedPhase
                .RegisterNextPhase(phasesFactory.CreateIdentifyDevicesPhase())
                .RegisterNextPhase(phasesFactory.CreateAssignDeviceParamsPhase())
                .RegisterNextPhase(phasesFactory.CreateUpdateIpRangesDscTablePhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateIdentifySubnetIpRangeDevicesPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateUpdateDscTablePhase())
                .RegisterNextPhase(phasesFactory.CreateReadEpmPhase())
                .RegisterNextPhase(phasesFactory.CreateIdentifyControllersPhase())
                .RegisterNextPhase(phasesFactory.CreateIdentifyInterfacesPhase())
                .RegisterNextPhase(phasesFactory.CreateReadApiDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadIm0FilterDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadPdRealDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadTopologyPhase())
                .RegisterNextPhase(phasesFactory.CreateReadDetailsPhase())
                .RegisterNextPhase(phasesFactory.CreateUpdateNonProfinetDevicesPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateReadModulesPhase())
                .RegisterNextPhase(phasesFactory.CreateReadAssetManagementPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("ReadAssetManagementData"))))
                .RegisterNextPhase(phasesFactory.CreateReadImRecordsPhase())
                .RegisterNextPhase(phasesFactory.CreateReadFiberOpticRecordsPhase(new PhaseFilter(() => this.ReturnTrueWhenUndefined("ReadFiberOpticData"))))
                .RegisterNextPhase(phasesFactory.CreateReadDiagnosticBuffersPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("ReadDiagnosticData"))))
                .RegisterNextPhase(phasesFactory.CreateIdlePhase())
                .RegisterNextPhase(stoppedPhase);

            return stoppedPhase;
        }

        private bool FilterWirelessDevices(IScannerDevice device)
        {
            return true;
        }

        private bool ReturnTrueWhenUndefined(string key)
        {
            var methodResult = this.optionsManager.GetOptionValue<bool>(key);

            // With IsFailure checked first, a failed lookup yields true whatever Value holds.
            // Example: an undefined "ReadFiberOpticData" keeps fiber-optic reading on.
            return methodResult.IsFailure || methodResult.Value;
        }

        private bool ReturnFalseWhenUndefined(string key)
        {
            var methodResult = this.optionsManager.GetOptionValue<bool>(key);

            // Only a successful lookup with a true value enables the phase; undefined
            // "IsIpRangeScanEnabled" turns off every phase gated by it.
            return methodResult.IsSuccess && methodResult.Value;
        }
    }
}
