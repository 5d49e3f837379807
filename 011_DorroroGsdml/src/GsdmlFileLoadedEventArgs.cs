using System;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// Tells listeners which device's description file finished loading.
    /// </summary>
    public class GsdmlFileLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Id of te loaded Device
        /// </summary>
        public String DeviceId { get; set; }
    }
}
