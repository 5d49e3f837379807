namespace Dorroro.Domain.IoTestApi {
  /// <summary>
  /// The types of a channel 
  /// </summary>
  public enum IoTestApiChannelTypes {
    /// <summary>
    /// Digital channel
    /// </summary>
    Digital,

    /// <summary>
    /// Analog Channel
    /// </summary>
    Analog
  }
}
