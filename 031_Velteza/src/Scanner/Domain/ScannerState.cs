namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The step a scan is in.
    /// </summary>
    public enum ScannerState
    {
        /// <summary>
        /// Member order gives the underlying values. Inserting or moving a member changes the
        /// number of every later state.
        /// </summary>
        Idle,
        Waiting,
        Stopped,
        Identify,
        IdentifyDevices,
        IdentifyController,
        IdentifyingInterfaces,
        IdentifyingIpForwardingDevices,
        IdentifyingSubnetIpRangeDevices,
        AssigningParameters,
        UpdateDSCtable,
        UpdatingDscTable,
        UpdatingNonProfinetDevices,
        SearchingIcmp,
        ReadEpm,
        ReadSnmp,
        ReadPdData,
        ReadPdReal,
        ReadIm,
        ReadIm0,
        ReadIm0Data,
        ReadModules,
        ReadAr,
        ReadFiberOptic,
        ReadingAssetManagement,
        ReadingConnectionData,
        ReadingDiagnosticBuffers,
        ReadingProfiEnergy,
        ReadingWirelessDetails,
        ScanningProfiEnergy,
        FormatTelegram,
        /// <summary>
        /// The upper-case members are used as named. Renaming one changes its string form.
        /// </summary>
        TOPOLOGY_INIT,
        TOPOLOGY_DISCOVERY_RUNNING,
        TOPOLOGY_READY_BASICINFO,
        GSDML_IDLE,
        GSDML_UPDATING,
        GSDML_TOPOLOGY_READY,
        GSDML_CONFIGURATION_RUNNING,
        GSDML_DIAGNOSTICS_RUNNING
    }
}
