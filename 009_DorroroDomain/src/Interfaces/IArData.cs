namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// Pairs the AR connections of a device with a checked state.
  /// </summary>
  public interface IArData {
    /// <summary>
    /// Indicates if the IArData is checked
    /// </summary>
    bool IsChecked { get; set; }

    ArConnections ArConnections { get; set; }
  }
}
