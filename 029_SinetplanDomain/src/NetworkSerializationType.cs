using System;

namespace Sinetplan.Domain
{
  /// <summary>
  /// Used to determine which type of network to serialize
  /// </summary>
  [Serializable]
  public enum NetworkSerializationType
  {
    /// <summary>
    /// Serialize to network analysis
    /// </summary>
    NetworkAnalysis = 0,

    /// <summary>
    /// Used for serialization for Rule Checker Validation
    /// </summary>
    RuleValidation = 1,

    /// <summary>
    /// Used for serialization for pcap analysis
    /// </summary>
    PcapAnalysis = 2
  }
}
