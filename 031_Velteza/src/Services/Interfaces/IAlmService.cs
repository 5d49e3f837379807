namespace Velteza.Services.Interfaces
{
    /// <summary>
    /// Tells whether the licence service (ALM) is installed and running, before any licence is
    /// looked up.
    /// </summary>
    public interface IAlmService
    {
        bool IsAlmInstalled();

        /// <summary>
        /// Waits at most the given time for the licence service to run.
        /// </summary>
        bool IsServiceRunning(int maximumWaitingTimeInMilliseconds);
    }
}
