using System.Collections.Generic;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// Reports port ids as zero-based. OverloadedPortToPortNameConverter adds 1 to MinPortId and
  /// MaxPortId for display.
  /// </summary>
  public interface IAnpAsic : INetworkElement
  {
    /// <summary>
    /// Identifier of the Asic
    /// </summary>
    int AsicId { get; set; }

    /// <summary>
    /// The name of the asic like "Asic A" or "Connector X1" or "Connector X2"
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// The port ids of this asic
    /// </summary>
    List<int> PortIdsInAsicList { get; set; }

    /// <summary>
    /// The forwarding mode, has to be the same value like IAnpDevice
    /// </summary>
    ForwardingMode ForwardingMode { get; set; }

    /// <summary>
    /// The queue memory strategy of this asic
    /// </summary>
    QueueMemoryStrategy QueueMemoryStrategy { get; set; }

    /// <summary>
    /// The asic queue memory in bytes
    /// </summary>
    long QueueMemory { get; set; }

    /// <summary>
    /// A collection of IAnpInternalPort objects
    /// </summary>
    SerializableCollection<IAnpInternalPort> InternalPortList { get; set; }

    /// <summary>
    /// Min Asic Portid
    /// </summary>
    int MinPortId { get; }

    /// <summary>
    /// Max Asic Portid
    /// </summary>
    int MaxPortId { get; }
  }
}
