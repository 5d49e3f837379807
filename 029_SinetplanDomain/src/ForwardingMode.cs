using System;

namespace Sinetplan.Domain
{
  /// <summary>
  /// The forwarding mode of a switch
  /// </summary>
  [Serializable]
  public enum ForwardingMode
  {
    /// <summary>
    /// The explicit values keep serialized data stable if members are reordered.
    /// </summary>
    StoreAndForward = 0,
    CutThrough      = 1
  }
}
