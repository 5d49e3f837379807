namespace Dorroro.Domain.Interfaces {
    /// <summary>
    /// This interface represents a connection from an <see cref="IPort"/> to another <see cref="IPort"/>
    /// in a different <see cref="IDevice"/>.
    /// </summary>
    public interface IConnection {

        /// <summary>
        /// Gets or sets the device of port A.
        /// </summary>
        /// <value>The source device.</value>
        IDevice DeviceA { get; set; }

        /// <summary>
        /// Gets or sets the port of device
        /// </summary>
        /// <value>The source port.</value>
        IPort PortA { get; set; }

        /// <summary>
        /// Gets or sets the destination device.
        /// </summary>
        /// <value>The destination device.</value>
        IDevice DeviceB { get; set; }

        /// <summary>
        /// Gets or sets the destination port.
        /// </summary>
        /// <value>The destination port.</value>
        IPort PortB { get; set; }

        /// <summary>
        /// Returns the corresponding device to <paramref name="port"/>
        /// </summary>
        /// <param name="port">The port</param>
        /// <returns>The corresponding device to <paramref name="port"/></returns>
        IDevice GetDevice(IPort port);

        /// <summary>
        /// Replaces the port
        /// </summary>
        /// <param name="srcPort">The port where the other port which will be replaced.</param>
        /// <param name="newNeighbor">Teh new neigbor.</param>
        void ReplaceNeighbor(IPort srcPort, IPort newNeighbor);

        /// <summary>
        /// Returns the neighbor device of port
        /// </summary>
        /// <param name="port">The port</param>
        /// <returns>The neighbor device of port</returns>
        IDevice GetNeighborDevice(IPort port);

        /// <summary>
        /// Returns the neighbor port of the specified port.
        /// </summary>
        /// <param name="port">The port</param>
        IPort GetNeighborPort(IPort port);

        /// <summary>
        /// Checks if the port is part of the connection
        /// </summary>
        /// <param name="port">The port</param>
        /// <returns><c>true</c> if the port is part of connection, otherwise <c>false</c>.</returns>
        bool ContainsPort(IPort port);

        /// <summary>
        /// Makes a swap so that port A becomes Port B and vice versa.
        /// </summary>
        Connection Swap();
    }
}
