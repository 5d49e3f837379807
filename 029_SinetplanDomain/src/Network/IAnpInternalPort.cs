using System.Collections.Generic;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// Id is this port's own id, while PortId is the network port it belongs to.
  /// </summary>
  public interface IAnpInternalPort
  {
    /// <summary>
    /// Port id
    /// </summary>
    int Id { get; set; }

    /// <summary>
    /// The corresponding network port id
    /// </summary>
    int PortId { get; set; }

    /// <summary>
    /// The latency of this port
    /// </summary>
    double Latency { get; set; }

    /// <summary>
    /// The supported data rates of this port
    /// </summary>
    SerializableCollection<IAnpSupportedRate> SupportedRates { get; set; }

    /// <summary>
    /// The configured data rate of this port
    /// </summary>
    double Rate { get; set; }

    /// <summary>
    /// Scheduler strategy of this port
    /// </summary>
    SchedulerStrategy Scheduler { get; set; }

    /// <summary>
    /// Asic of the partner asic
    /// </summary>
    int PartnerAsicId { get; set; }

    /// <summary>
    /// Port id of the corresponding partner port
    /// </summary>
    int InternalPartnerPortId { get; set; }

    /// <summary>
    /// List of queues for this port
    /// </summary>
    SerializableCollection<IAnpQueue> QueueList { get; set; }

    /// <summary>
    /// Additional conguration based o the selected sceduler strategy
    /// e.g. weights of weighted round robin 3:2:4:5:6:7:8:9
    /// </summary>
    string SchedulerConfiguration { get; set; }

    /// <summary>
    /// Contains detail information about the port utilization
    /// </summary>
    IAnpUtilization Utilization { get; set; }

    /// <summary>
    /// The flows this port serves, each mapped to one of its queues.
    /// </summary>
    SerializableCollection<AnpServicedFlow> ServicedFlows { get; set; }
  }
}
