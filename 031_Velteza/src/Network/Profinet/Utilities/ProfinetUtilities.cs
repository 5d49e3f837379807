namespace Velteza.Network.Profinet.Utilities
{
    using System;

    /// <summary>
    /// What the PROFINET layer shares with its host.
    /// </summary>
    public class ProfinetUtilities
    {
        /// <summary>
        /// Receives the exceptions that requests raise on the worker threads; unset, they are only logged.
        /// </summary>
        public Action<Exception> HandleException { get; set; }
    }
}
