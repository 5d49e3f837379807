using System;

namespace Velteza.Domain.Exceptions
{
    /// <summary>
    /// The packet capture driver (WinPcap/Npcap) is not running, so the network cannot be reached.
    /// </summary>
    [Serializable]
    public class WinpcapStoppedException : Exception
    {
        /// <summary>
        /// Creates the exception with its standard message.
        /// </summary>
        public WinpcapStoppedException()
            : base("The packet capture driver (WinPcap/Npcap) is not running.")
        {
        }
    }
}
