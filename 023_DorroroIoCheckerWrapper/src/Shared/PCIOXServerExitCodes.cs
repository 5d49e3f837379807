namespace Dorroro.IoCheckerWrapper.Shared
{
    /// <summary>
    /// Exit codes of the PCIOX controller server process. Normal is 0; codes below NullArgs are
    /// faults of the application core.
    /// </summary>
    public enum PCIOXServerExitCodes
    {
        UnknwonApplicationCoreError = -1,
        Normal = 0,
        Unknown = 1,
        NullArgs = 2,
        ParamError = 3,
        TimeoutInITOfIoChecker = 4,
        MaxRetryCount = 5,
    }
}
