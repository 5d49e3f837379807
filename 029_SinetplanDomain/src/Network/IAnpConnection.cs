using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// Directed: telegrams flow from the source device and port to the destination device and port.
  /// </summary>
  public interface IAnpConnection : INetworkElement
  {
    /// <summary>
    /// The network device (switch) which sends the telegrams
    /// </summary>
    IAnpDevice SourceDevice { get; set; }

    /// <summary>
    /// The port of the source device
    /// </summary>
    IAnpPort SourcePort { get; set; }

    /// <summary>
    /// The network device which receives the telegrams
    /// </summary>
    IAnpDevice DestinationDevice { get; set; }

    /// <summary>
    /// The port os the destination device
    /// </summary>
    IAnpPort DestinationPort { get; set; }

    /// <summary>
    /// Ceates a copy of this connection with a new elment id
    /// </summary>
    IAnpConnection Clone();

    /// <summary>
    /// Compares this elments with other connection by type and values
    /// </summary>
    bool IsSimilar(IAnpConnection connection);

    /// <summary>
    /// Get a boolean value only for source and destination ports
    /// </summary>
    /// <param name="sourcePort">the source port</param>
    /// <param name="destinationPort">the destination port</param>
    bool ContainsPorts(IAnpPort sourcePort, IAnpPort destinationPort);

    /// <summary>
    /// Drops the references this connection holds to devices and ports.
    /// </summary>
    void Clear();
  }
}
