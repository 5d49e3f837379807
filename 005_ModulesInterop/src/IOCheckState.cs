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
        Idle
    }
}
