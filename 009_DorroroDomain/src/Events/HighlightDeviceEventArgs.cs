/*
 * Event data that names a device and the topology it belongs to.
 */
using System;

namespace Dorroro.Domain.Events
{
    public class HighlightDeviceEventArgs : EventArgs
    {
        public IDevice Device { get; set; }

        public Topology Topology { get; set; }
    }
}
