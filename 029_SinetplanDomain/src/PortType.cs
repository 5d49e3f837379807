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
    /// POF has the value 2 and FO the value 3, so they can be told apart after conversion.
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
    FO = 3,

    UserSpecified = 4
  };
}
