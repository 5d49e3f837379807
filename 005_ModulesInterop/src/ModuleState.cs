namespace ModulesInterop
{
    /// <summary>
    /// Connection or lock status of a module.
    /// </summary>
    public enum ModuleState
    {
        Online,
        Offline,
        ParametrizationFault,
        Locked,

        // Names the IO controller's IO check uses: exchanging data, and back in the check after a stop.
        Ok = Online,
        IoCheckActive = Offline
    }
}
