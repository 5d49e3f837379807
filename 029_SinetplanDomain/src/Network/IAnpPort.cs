using System.ComponentModel;
using Dorroro.Domain;
using Dorroro.Domain.SinetplanDomain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Interfaces;
using Sinetplan.Domain.SwitchDescriptions;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// A port of a planned device and the diagnostics port (Port) made from it. Ports that carry
    /// the same ConnectionId are the two ends of one connection.
    /// </summary>
    public interface IAnpPort : IAnpPortWrapper, INotifyPropertyChanged, INetworkElement, IAnpUidObject
    {
        int ConnectionId { get; set; }

        string Name { get; set; }

        /// <summary>
        /// The port at the other end of the connection, or null.
        /// </summary>
        IAnpPort RemotePort { get; set; }

        bool HasNeighbor { get; }

        /// <summary>
        /// Zero-based number of the port on its interface.
        /// </summary>
        int PortId { get; set; }

        double Latency { get; set; }

        double Rate { get; set; }

        SchedulerStrategy Scheduler { get; set; }

        string SchedulerConfiguration { get; set; }

        SerializableCollection<IAnpQueue> QueueList { get; set; }

        SerializableCollection<IAnpSupportedRate> SupportedRates { get; set; }

        IAnpSupportedRate UserSpecifiedRate { get; set; }

        double QueueMemoryUtilization { get; set; }

        double SustainableTxUtilization { get; set; }

        double RtQueueMemoryUtilization { get; set; }

        double RtSustainableTxUtilization { get; set; }

        UtilizationLevel QueueUtilizationLevel { get; set; }

        UtilizationLevel RtQueueUtilizationLevel { get; set; }

        UtilizationLevel SustainableTxUtilizationLevel { get; set; }

        UtilizationLevel RtSustainableTxUtilizationLevel { get; set; }

        PortType Type { get; set; }

        bool IsActivated { get; }

        bool IsBusAdapter { get; set; }

        IAnpSwitchPort SwitchPort { get; set; }

        bool IsExternalPort { get; set; }

        int InterfaceId { get; set; }

        IAnpAsic Asic { get; set; }

        IAnpUtilization AsicUtilization { get; set; }
    }
}
