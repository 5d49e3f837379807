/*
 * Creates each scanner phase object and hands it the shared scanner processors. Where a phase
 * takes a CommunicationFilter (a per-device predicate) or a PhaseFilter (a parameterless
 * predicate), a null argument is replaced by a default that always returns true, so every phase
 * produced here has its filters set. Each call builds a new instance, and the idle and stop
 * actions from the constructor go only to the idle phase. The stopped phase gets neither filter
 * here.
 */
using System;
using System.Linq;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.Scanner.ScannerPhases.Phases;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
    public class ScannerDomainPhaseFactory : IScannerDomainPhaseFactory
    {
        /// <summary>
        /// Passed to every phase this factory creates, so all phases work through the same
        /// processors.
        /// </summary>
        private IScannerProcessors scannerProcessors;
        /// <summary>
        /// Handed only to the idle phase.
        /// </summary>
        private Action idleAction;
        /// <summary>
        /// Also handed only to the idle phase, together with the idle action.
        /// </summary>
        private Action stopAction;

        /// <summary>
        /// Stores the arguments as given, without null checks.
        /// </summary>
        public ScannerDomainPhaseFactory(IScannerProcessors scannerProcessors, Action idleAction, Action stopAction)
        {
            this.scannerProcessors = scannerProcessors;
            this.idleAction = idleAction;
            this.stopAction = stopAction;
        }

        /// <summary>
        /// Only the processors are passed; no filters are assigned to this phase.
        /// </summary>
        public IScannerDomainPhase CreateStoppedPhase()
        {
            return new StoppedPhase(this.scannerProcessors);
        }

        /// <summary>
        /// Only a phase filter is set here. Passing null gives a filter over DefaultPhaseFilter, so
        /// the phase is never skipped by its filter.
        /// </summary>
        public IScannerDomainPhase CreateIdentifyDevicesPhase(PhaseFilter phaseFilter = null)
        {
            var phase = new IdentifyDevicesPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        /// <summary>
        /// Passing null gives a CommunicationFilter over DefaultFilter, which accepts every device.
        /// </summary>
        public IScannerDomainPhase CreateAssignDeviceParamsPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new AssignDeviceParamsPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateUpdateDscTablePhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new UpdateDscTablePhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// Takes both filter kinds. Each one falls back to its accept-all default on its own, so a
        /// caller can override just one of them.
        /// </summary>
        public IScannerDomainPhase CreateUpdateIpRangesDscTablePhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new UpdateIpRangesDscTablePhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        public IScannerDomainPhase CreateUpdateNonProfinetDevicesPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new UpdateNonProfinetDevicesPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        /// <summary>
        /// Sets only a phase filter, with the same accept-all fallback.
        /// </summary>
        public IScannerDomainPhase CreateIdentifyIcmpDevicesPhase(PhaseFilter phaseFilter = null)
        {
            var phase = new IdentifyIcmpDevicesPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        /// <summary>
        /// phaseFilter has no default value, so callers must pass it, but an explicit null still
        /// falls back to the accept-all phase filter.
        /// </summary>
        public IScannerDomainPhase CreateIdentifyIpForwardingDevicesPhase(PhaseFilter phaseFilter)
        {
            var phase = new IdentifyIpForwardingDevicesPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        /// <summary>
        /// Like the IP-forwarding method: the argument is required, but null still gives the
        /// default.
        /// </summary>
        public IScannerDomainPhase CreateIdentifySubnetIpRangeDevicesPhase(PhaseFilter phaseFilter)
        {
            var phase = new IdentifySubnetIpRangeDevicesPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadEpmPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadEpmPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateIdentifyControllersPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new IdentifyControllersPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateIdentifyInterfacesPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new IdentifyInterfacesPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadApiDataPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadApiDataPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadIm0FilterDataPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadIm0FilterDataPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadPdRealDataPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadPdRealDataPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// activeDevices defaults to All and is passed to the phase constructor. The IP-forwarding
        /// sequence calls this twice, once with IpVlan and once with Snmp.
        /// </summary>
        public IScannerDomainPhase CreateReadTopologyPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadTopologyPhase(this.scannerProcessors, activeDevices);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// Takes the same device selection and default as the topology and details phases.
        /// </summary>
        public IScannerDomainPhase CreateReadWirelessDetailsPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadWirelessDetailsPhase(this.scannerProcessors, activeDevices);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// Like the topology phase, the device selection goes to the constructor and only the
        /// communication filter is set.
        /// </summary>
        public IScannerDomainPhase CreateReadDetailsPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadDetailsPhase(this.scannerProcessors, activeDevices);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadModulesPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadModulesPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadAssetManagementPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadAssetManagementPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadImRecordsPhase(CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadImRecordsPhase(this.scannerProcessors);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// Both filters fall back to accept-all defaults. The IP-forwarding and standard sequences
        /// pass a phase filter that treats an undefined option as true.
        /// </summary>
        public IScannerDomainPhase CreateReadFiberOpticRecordsPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadFiberOpticRecordsPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// Builds a ReadProfiEnergyPhase, with the same two-filter fallback as the other optional
        /// phases.
        /// </summary>
        public IScannerDomainPhase CreateProfiEnergyPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadProfiEnergyPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadArDataPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadArDataPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        public IScannerDomainPhase CreateReadDiagnosticBuffersPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null)
        {
            var phase = new ReadDiagnosticBuffersPhase(this.scannerProcessors);
            phase.PhaseFilter = phaseFilter ?? new PhaseFilter(DefaultPhaseFilter);
            phase.CommunicationFilter = communicationFilter ?? new CommunicationFilter(DefaultFilter);
            return phase;
        }

        /// <summary>
        /// The idle phase is the only phase given the idle and stop actions stored by the
        /// constructor.
        /// </summary>
        public IScannerDomainPhase CreateIdlePhase()
        {
            return new IdlePhase(this.scannerProcessors, this.idleAction, this.stopAction);
        }

        /// <summary>
        /// Accept-all device predicate used whenever no CommunicationFilter is supplied.
        /// </summary>
        private static bool DefaultFilter(IScannerDevice scannerDevice)
        {
            return true;
        }

        /// <summary>
        /// Accept-all phase predicate used whenever no PhaseFilter is supplied.
        /// </summary>
        private static bool DefaultPhaseFilter()
        {
            return true;
        }
    }
}
