/*
 * Event data that names a device and its topology for an IO check.
 */
using System;

namespace Dorroro.Domain.Events
{
    public class IoCheckDeviceEventArgs : EventArgs
    {
        public IDevice Device { get; set; }

        public Topology Topology { get; set; }
    }
}
