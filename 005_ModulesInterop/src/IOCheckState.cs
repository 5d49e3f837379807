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

        // Names the IO controller's IO check uses: back to the start after a lost device, running,
        // stopped.
        Default = DeviceSelection,
        DoingIOCheck = IOChecking,
        Stop = Idle
    }
}
