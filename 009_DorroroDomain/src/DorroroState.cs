namespace Dorroro.Domain {
    /// <summary>
    /// Members are in declaration order, so Unknown is the default value zero and Idle has the
    /// highest value.
    /// </summary>
    public enum DorroroState {
        Unknown,
        ScannerStopped,
        IdentifyDevices,
        ReadTopology,
        ReadDetails,
		ReadIM,
        ReadModules,
        TOPOLOGY_INIT,
        TOPOLOGY_DISCOVERY_RUNNING,
        TOPOLOGY_READY_BASICINFO,
        GSDML_DIAGNOSTICS_RUNNING,
        GSDML_CONFIGURATION_RUNNING,
        GSDML_TOPOLOGY_READY,
        Idle,

        // Names the modules and the interop read the scanner's states by.
        Stopped = ScannerStopped,
        NewCycle = IdentifyDevices,
        ReadTopologyChange = ReadTopology,
        ReadDevicesDone = ReadDetails,
        ReadTopologyDone = Idle,
        TopologyTimeSyncedFinished = Idle,
        LoadedOnline = Idle,
        ScanningFinished = Idle,
        Online = Idle,
        DevicesDiscovered = ReadDetails,
        DevicesFinishedRefreshing = Idle
    }
}
