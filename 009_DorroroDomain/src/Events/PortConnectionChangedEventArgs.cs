/*
 * Argument type of IDevice.PortConnectionsUpdate. It carries the port whose connection changed,
 * and that port is fixed at construction.
 */
using System;

namespace Dorroro.Domain.Events
{
    public class PortConnectionChangedEventArgs : EventArgs
    {
        public PortConnectionChangedEventArgs(Port port)
        {
            this.Port = port;
        }

        public Port Port { get; private set; }
    }
}
