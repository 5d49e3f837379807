namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// A channel's type and value are kept as strings, so callers must parse them.
  /// </summary>
  public interface IIoTestApiChannel {
    /// <summary>
    /// Gets or sets the id of the channel.
    /// </summary>
    /// <value>The id of the channel.</value>
    ushort ChannelId { get; set; }

    /// <summary>
    /// Gets or sets the name of the channel.
    /// </summary>
    /// <value>The name of the channel.</value>
    string ChannelName { get; set; }

    /// <summary>
    /// Gets or sets the channel type.
    /// </summary>
    /// <value>The channel type.</value>
    string ChannelType { get; set; }

    /// <summary>
    /// Gets or sets the value of the channel.
    /// </summary>
    /// <value>The value of the channel.</value>
    string Value { get; set; }

    /// <summary>
    /// Gets or sets the name of the unit.
    /// </summary>
    /// <value>The name of the unit.</value>
    string UnitName { get; set; }
  }
}
