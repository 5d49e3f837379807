using System;

namespace Sinetplan.Domain
{
  /// <summary>
  /// Provides different port types
  /// </summary>
  [Serializable]
  public enum PortType
  {
    /// <summary>
    /// POF and FO share the value 2, so they cannot be told apart after conversion. The value 3 is
    /// unused.
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Copper
    /// </summary>
    RJ45 = 1,

    /// <summary>
    /// Optical Fiber POF = Polymer optical fiber
    /// </summary>
    POF = 2,

    /// <summary>
    /// Optical Fiber
    /// </summary>
    FO = 2,

    UserSpecified = 4
  };
}
