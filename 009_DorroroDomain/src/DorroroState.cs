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
        Idle,

        // Names the modules read the scanner's states by.
        NewCycle = IdentifyDevices,
        ReadTopologyChange = ReadTopology,
        ReadDevicesDone = ReadDetails,
        ReadTopologyDone = Idle,
        TopologyTimeSyncedFinished = Idle,
        LoadedOnline = Idle,
        ScanningFinished = Idle
    }
}
