// Stand-in for the ALM licence service: no licence manager is present here, so it always refuses.
// It never reports the manager as installed or its service as running, so no licence, trial or
// activation can be reached through it.
using Velteza.Services.Interfaces;

namespace Velteza.Services.Alm
{
    /// <summary>
    /// The licence manager service as seen from the program; this stand-in always refuses.
    /// </summary>
    public class AlmService : IAlmService
    {
        public bool IsAlmInstalled()
        {
            return false;
        }

        public bool IsServiceRunning(int maximumWaitingTimeInMilliseconds)
        {
            return false;
        }
    }
}
