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

        // States that the IO check views (016, 022) set and read.
        Init,
        ParameterAssignment,
        ParameterAssigned,
        ParameterSet,
        ProjectLoaded,
        IoCheckEvaluated,
        Error,
        Iotestmodecard,
        BlinkCardOnNotOperational
    }
}
