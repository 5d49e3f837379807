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
        Idle
    }
}
