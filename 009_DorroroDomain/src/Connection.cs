namespace Dorroro.Domain
{
    using System;

    using Dorroro.Domain.Interfaces;

    /// <summary>
    /// A link between a port of one device and a port of another.
    /// </summary>
    [Serializable]
    public class Connection : IConnection
    {
        public Connection()
        {
        }

        /// <summary>
        /// Both devices and both ports must be given.
        /// </summary>
        public Connection(IDevice deviceA, IDevice deviceB, IPort portA, IPort portB)
        {
            this.DeviceA = deviceA ?? throw new ArgumentNullException(nameof(deviceA));
            this.DeviceB = deviceB ?? throw new ArgumentNullException(nameof(deviceB));
            this.PortA = portA ?? throw new ArgumentNullException(nameof(portA));
            this.PortB = portB ?? throw new ArgumentNullException(nameof(portB));
        }

        public IDevice DeviceA { get; set; }

        public IPort PortA { get; set; }

        public IDevice DeviceB { get; set; }

        public IPort PortB { get; set; }

        public IDevice GetDevice(IPort port)
        {
            if (port == this.PortA)
            {
                return this.DeviceA;
            }

            return port == this.PortB ? this.DeviceB : null;
        }

        public void ReplaceNeighbor(IPort srcPort, IPort newNeighbor)
        {
            if (srcPort == this.PortA)
            {
                this.PortB = newNeighbor;
            }
            else if (srcPort == this.PortB)
            {
                this.PortA = newNeighbor;
            }
        }

        public IDevice GetNeighborDevice(IPort port)
        {
            if (port == this.PortA)
            {
                return this.DeviceB;
            }

            return port == this.PortB ? this.DeviceA : null;
        }

        public IPort GetNeighborPort(IPort port)
        {
            if (port == this.PortA)
            {
                return this.PortB;
            }

            return port == this.PortB ? this.PortA : null;
        }

        public bool ContainsPort(IPort port)
        {
            return port != null && (port == this.PortA || port == this.PortB);
        }

        public Connection Swap()
        {
            return new Connection(this.DeviceB, this.DeviceA, this.PortB, this.PortA);
        }
    }
}
