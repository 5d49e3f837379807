using System.ComponentModel;
using System.Linq;
using Dorroro.Domain;
using Sinetplan.Domain.Interfaces;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.TypePlates;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// Each end is kept both as an object and as a name or id.
  /// </summary>
  public interface IAnpFlow : INotifyPropertyChanged, INetworkElement, IViewProperties
  {
    /// <summary>
    /// The SourceDeviceName and SourceInterfaceId members let the end be named or identified
    /// without resolving the object.
    /// </summary>
    IAnpDevice SourceDevice { get; set; }

    string SourceDeviceName { get; set; }

    IAnpInterface SourceInterface { get; set; }

    string SourceInterfaceName { get; set; }

    int SourceInterfaceId { get; set; }

    IAnpDevice DestinationDevice { get; set; }

    string DestinationDeviceName { get; set; }

    IAnpInterface DestinationInterface { get; set; }

    string DestinationInterfaceName { get; set; }

    int DestinationInterfaceId { get; set; }

    /// <summary>
    /// The name of this flow
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// The priority of this flow and its data
    /// </summary>
    FlowPriority TrafficClass { get; set; }

    /// <summary>
    /// The data transmission type of this flow
    /// </summary>
    TransmissionType TransmissionType { get; set; }

    /// <summary>
    /// The maximum packet size in byte of this flow
    /// </summary>
    long MaxPacketSize { get; set; }

    /// <summary>
    /// The s burst of this flow
    /// </summary>
    long Burst { get; set; }

    /// <summary>
    /// The data rate of this flow
    /// </summary>
    long SustainableRate { get; set; }

    /// <summary>
    /// The latenyBoundMax value on this flow, it must not exceed that value
    /// </summary>
    double LatencyBound { get; set; }

    /// <summary>
    /// The latenyBoundMin value on this flow, it must not under the minimum
    /// </summary>
    double MinLatency { get; set; }

    /// <summary>
    /// The jitter of this flow
    /// </summary>
    double Jitter { get; set; }

    /// <summary>
    /// Returns the jitter value as a percentage value (Jitter / LatenyBoundMax * 100)
    /// </summary>
    double JitterAsPercentage { get; }

    /// <summary>
    /// The line depth of this flow. (Hops from a flow end to another)
    /// </summary>
    int LineDepth { get; set; }

    /// <summary>
    /// Shows the name of the type plate (if exists)
    /// </summary>
    string TypePlateName { get; }

    /// <summary>
    /// THIS PROPERTY ONLY NEEDED BY THE HFT-IMPORT
    /// TRUE = this flow is analysed by the network analysis, false otherwise
    /// </summary>
    bool IsAnalysed { get; set; }

    /// <summary>
    /// The hash value of the assigned type plate
    /// </summary>
    string TypePlateHash { get; set; }

    /// <summary>
    /// The assigned type plate
    /// </summary>
    IAnpTypePlate TypePlate { get; set; }

    /// <summary>
    /// A calculated path of this flow containing the path of all sections, hops and ports
    /// </summary>
    SerializableCollection<AnpPath> Path { get; set; }

    /// <summary>
    /// Returns true if the TransmissionType is MULTICAST or BROADCAST
    /// </summary>
    bool IsMulticastOrBroadcast { get; }

    /// <summary>
    /// Must be allowed by FilterByTransmissionType for this flow's TransmissionType; for example,
    /// any protocol for multicast is ruled out.
    /// </summary>
    IpProtocol Protocol { get; set; }

    /// <summary>
    /// Gets or sets the update time of a flow in miliseconds
    /// </summary>
    double UpdateTimeInMiliseconds { get; set; }

    /// <summary>
    /// Clones a flow (deep copy)
    /// </summary>
    IAnpFlow Clone();
    /// <summary>
    /// Raises change notifications for the double-valued properties in one call.
    /// </summary>
    void InvokeOnPropertyChangedOfDoubleProperties();

    /// <summary>
    /// Clears all references to other sinet elements
    /// </summary>
    void Clear();
  }
}
