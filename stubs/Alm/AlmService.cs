// Stand-in for the ALM licence service: no licence service is installed or running here, so
// every check refuses and no licence is ever looked up or granted.
using Velteza.Services.Interfaces;

namespace Velteza.Services.Alm
{
    /// <summary>
    /// Reports the licence service as absent.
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
