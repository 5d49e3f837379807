/*
 * Builds the phase sequence used for IP-forwarding scans as a loop that starts and ends at the
 * stopped phase. Phases are linked with RegisterNextPhase, and optional phases get a PhaseFilter
 * whose lambda reads a boolean option from the options manager each time it is invoked, not when
 * the sequence is built. Topology and details are read twice: first for IP/VLAN devices, then
 * again for SNMP devices after the PROFINET record reads. Controllers are identified before the
 * EPM read, and IP-forwarding devices are identified between the first details read and interface
 * identification.
 */
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
    /// <summary>
    /// Creates the Scanners phase sequence for IP-Forwarding scanners
    /// </summary>
    public class IpForwardingScannerPhasesFactory : IScannerPhasesFactory
    {
        /// <summary>
        /// Read only by the option lambdas inside the phase filters, so option changes take effect
        /// when a filter runs.
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IpForwardingScannerPhasesFactory"/> class.
        /// </summary>
        /// <param name="optionsManager">The options manager</param>
        public IpForwardingScannerPhasesFactory(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
        }

        public IScannerDomainPhase Create(IScannerDomainPhaseFactory phasesFactory)
        {
            // The stopped phase is both the start of the sequence and the last phase registered,
            // which closes the loop.
            var stoppedPhase = phasesFactory.CreateStoppedPhase();

            // The phases are registered in the listed order. Moving a phase changes which data is
            // already present when it runs, for example the record reads that follow interface
            // identification.
            stoppedPhase
                .RegisterNextPhase(phasesFactory.CreateIdentifyDevicesPhase())
                .RegisterNextPhase(phasesFactory.CreateAssignDeviceParamsPhase())
                .RegisterNextPhase(phasesFactory.CreateUpdateIpRangesDscTablePhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateIdentifySubnetIpRangeDevicesPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateUpdateDscTablePhase())
                .RegisterNextPhase(phasesFactory.CreateIdentifyControllersPhase())
                .RegisterNextPhase(phasesFactory.CreateReadTopologyPhase(SnmpActiveDevices.IpVlan))
                .RegisterNextPhase(phasesFactory.CreateReadDetailsPhase(SnmpActiveDevices.IpVlan))
                .RegisterNextPhase(phasesFactory.CreateIdentifyIpForwardingDevicesPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("AutomaticIpForwardingScanning"))))
                .RegisterNextPhase(phasesFactory.CreateIdentifyInterfacesPhase())
                .RegisterNextPhase(phasesFactory.CreateReadEpmPhase())
                .RegisterNextPhase(phasesFactory.CreateReadApiDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadIm0FilterDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadPdRealDataPhase())
                .RegisterNextPhase(phasesFactory.CreateReadTopologyPhase(SnmpActiveDevices.Snmp))
                .RegisterNextPhase(phasesFactory.CreateReadDetailsPhase(SnmpActiveDevices.Snmp))
                .RegisterNextPhase(phasesFactory.CreateUpdateNonProfinetDevicesPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("IsIpRangeScanEnabled"))))
                .RegisterNextPhase(phasesFactory.CreateReadModulesPhase())
                .RegisterNextPhase(phasesFactory.CreateReadAssetManagementPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("ReadAssetManagementData"))))
                .RegisterNextPhase(phasesFactory.CreateReadImRecordsPhase())
                .RegisterNextPhase(phasesFactory.CreateReadFiberOpticRecordsPhase(new PhaseFilter(() => this.ReturnTrueWhenUndefined("ReadFiberOpticData"))))
                .RegisterNextPhase(phasesFactory.CreateReadDiagnosticBuffersPhase(new PhaseFilter(() => this.ReturnFalseWhenUndefined("ReadDiagnosticData"))))
                .RegisterNextPhase(phasesFactory.CreateIdlePhase())
                .RegisterNextPhase(stoppedPhase);

            // The caller gets the stopped phase as the entry point of the loop.
            return stoppedPhase;
        }

        private bool FilterWirelessDevices(IScannerDevice device)
        {
            return true;
        }

        /// <summary>
        /// Returns true when the option lookup fails, otherwise the stored value. Example: with
        /// "ReadFiberOpticData" undefined the filter yields true, and with it stored as false it
        /// yields false.
        /// </summary>
        private bool ReturnTrueWhenUndefined(string key)
        {
            var methodResult = this.optionsManager.GetOptionValue<bool>(key);

            return !methodResult.IsSuccess || methodResult.Value;
        }

        /// <summary>
        /// Returns true only when the lookup succeeds and the stored value is true; an undefined
        /// key such as "ReadDiagnosticData" yields false.
        /// </summary>
        private bool ReturnFalseWhenUndefined(string key)
        {
            var methodResult = this.optionsManager.GetOptionValue<bool>(key);

            return methodResult.IsSuccess && methodResult.Value;
        }
    }
}
