namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// Creates the phases of a scan.
    /// </summary>
    public interface IScannerDomainPhaseFactory
    {
        /// <summary>
        /// Most filters are optional parameters that default to null.
        /// </summary>
        IScannerDomainPhase CreateStoppedPhase();

        IScannerDomainPhase CreateIdlePhase();

        IScannerDomainPhase CreateIdentifyDevicesPhase(PhaseFilter phaseFilter = null);

        IScannerDomainPhase CreateAssignDeviceParamsPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateUpdateDscTablePhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateUpdateIpRangesDscTablePhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateUpdateNonProfinetDevicesPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null);

        /// <summary>
        /// Unlike the other identify and update phases, the IP forwarding phase and the subnet
        /// range phase take a phase filter with no default.
        /// </summary>
        IScannerDomainPhase CreateIdentifyIpForwardingDevicesPhase(PhaseFilter phaseFilter);

        IScannerDomainPhase CreateIdentifySubnetIpRangeDevicesPhase(PhaseFilter phaseFilter);

        IScannerDomainPhase CreateReadEpmPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateIdentifyControllersPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateIdentifyInterfacesPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadApiDataPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadIm0FilterDataPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadPdRealDataPhase(CommunicationFilter communicationFilter = null);

        /// <summary>
        /// The topology, wireless details and details phases default to SnmpActiveDevices.All when
        /// no device selection is passed.
        /// </summary>
        IScannerDomainPhase CreateReadTopologyPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadWirelessDetailsPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadDetailsPhase(SnmpActiveDevices activeDevices = SnmpActiveDevices.All, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadModulesPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadAssetManagementPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadImRecordsPhase(CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadFiberOpticRecordsPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null);

        IScannerDomainPhase CreateReadDiagnosticBuffersPhase(PhaseFilter phaseFilter = null, CommunicationFilter communicationFilter = null);
    }
}
