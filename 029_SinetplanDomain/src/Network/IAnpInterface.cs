using System.ComponentModel;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// Pairs a PROFINET interface with its ports, ASICs and assigned controllers.
  /// </summary>
  public interface IAnpInterface : INotifyPropertyChanged, INetworkElement, ISearchable, IAnpUidObject
  {
    /// <summary>
    /// The corresponding PROFINET interface
    /// </summary>
    IPnInterface PnInterface { get; set; }

    /// <summary>
    /// The name of the interface
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// The DNS name of the interface
    /// </summary>
    string DnsName { get; }

    /// <summary>
    /// The queue memory strategy of this interface
    /// </summary>
    QueueMemoryStrategy QueueMemoryStrategy { get; set; }

    /// <summary>
    /// The queue memory in bytes
    /// </summary>
    long QueueMemory { get; set; }

    /// <summary>
    /// The ports of this interface
    /// </summary>
    SerializableCollection<IAnpPort> Ports { get; set; }

    string IpAddress { get; set; }

    string SubnetMask { get; set; }

    string DefaultGateway { get; set; }

    string MacAddress { get; set; }

    /// <summary>
    /// Indicates if this interface belongs to a group
    /// </summary>
    bool IsGroupInterface { get; set; }

    /// <summary>
    /// Its meaning is not stated here. Keep the name as it stands.
    /// </summary>
    string XId { get; set; }

    /// <summary>
    /// The grouped interface reference
    /// </summary>
    IAnpInterface GroupedInterface { get; set; }

    /// <summary>
    /// The asics of this interface
    /// </summary>
    IAnpAsicGroup AsicGroup { get; set; }

    /// <summary>
    /// The controllers assigned to this interface
    /// </summary>
    IAnpAssignedControllers AssignedControllers { get; set; }
  }
}
