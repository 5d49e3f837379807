namespace Velteza.Services.Interfaces
{
    /// <summary>
    /// The local licence manager service (ALM) that licences are read from and claimed through.
    /// </summary>
    public interface IAlmService
    {
        /// <summary>
        /// Whether the licence manager is installed on this machine.
        /// </summary>
        bool IsAlmInstalled();

        /// <summary>
        /// Whether the licence manager's service runs, waiting at most <paramref name="maximumWaitingTimeInMilliseconds"/> for it to start.
        /// </summary>
        bool IsServiceRunning(int maximumWaitingTimeInMilliseconds);
    }
}
