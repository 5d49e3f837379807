using System.ComponentModel;
using Dorroro.Domain;
using Sinetplan.Domain.Network;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.SwitchDescriptions
{
  /// <summary>
  /// Interface für AnpSwitchPort
  /// </summary>
  public interface IAnpSwitchPort : INotifyPropertyChanged, IViewProperties
  {
    /// <summary>
    /// Portnummer
    /// </summary>
    int PortId { get; set; }

    /// <summary>
    /// PortType
    /// </summary>
    SnpPortType PortType { get; set; }

    /// <summary>
    /// Set when the port belongs to a bus adapter rather than to the switch itself.
    /// </summary>
    bool IsBusAdapter { get; set; }

    /// <summary>
    /// Scheduler Configuration
    /// </summary>
    string SchedulerConfiguration { get; }

    /// <summary>
    /// Scheduler Type
    /// </summary>
    SchedulerStrategy Scheduler { get; set; }

    /// <summary>
    /// SupportedRates
    /// </summary>
    string SupportedRates { get; set; }

    /// <summary>
    /// The SupportedRates string parsed into rate objects; it has no setter, so it changes only
    /// through that string.
    /// </summary>
    SerializableCollection<IAnpSupportedRate> SupportedRatesParsed { get; }

    /// <summary>
    /// When set, UserSpecifiedRate is used in place of the supported rates.
    /// </summary>
    bool HasUserSpecifiedRate { get; set; }

    double UserSpecifiedRate { get; set; }

    /// <summary>
    /// UserSpecifiedRate in parsed form.
    /// </summary>
    IAnpSupportedRate UserSpecifiedRateParsed { get; }

    double Latency { get; set; }

    SerializableCollection<AnpSwitchQueue> QueueList { get; set; }
  }
}
