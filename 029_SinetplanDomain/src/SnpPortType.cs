using System;

namespace Sinetplan.Domain
{
  /// <summary>
  /// Provides different port types
  /// </summary>
  [Serializable]
  public enum SnpPortType
  {
    /// <summary>
    /// Unlike PortType, this enum has no Unknown member, so its default is Copper.
    /// </summary>
    Copper,

    FO,

    UserSpecified
  };
}
