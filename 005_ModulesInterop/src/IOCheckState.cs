namespace ModulesInterop
{
    /// <summary>
    /// Steps of the I/O check workflow.
    /// </summary>
    public enum IOCheckState
    {
        DeviceSelection,
        Parametrisation,
        ParameterLoading,
        IOChecking,
        Idle,

        // Names the OMS IO check uses: running, off after a failed start, off after a stop.
        On = IOChecking,
        Off = Idle,
        Off_SV = Idle,

        // States that the IO check views (016, 022) set and read; Selectiolist and None are the
        // device selection, Iotest is Init (a device loaded for the IO test).
        Init,
        ParameterAssignment,
        ParameterAssigned,
        ParameterSet,
        ProjectLoaded,
        IoCheckEvaluated,
        Error,
        Iotestmodecard,
        BlinkCardOnNotOperational,
        Selectiolist = DeviceSelection,
        None = DeviceSelection,
        Iotest = Init,

        // Names the IO controller's IO check uses: back to the start after a lost device, running,
        // stopped.
        Default = DeviceSelection,
        DoingIOCheck = IOChecking,
        Stop = Idle
    }
}
