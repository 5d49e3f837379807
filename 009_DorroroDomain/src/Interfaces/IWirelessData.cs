using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// Holds the wireless entries in a serializable collection so they can be serialized with the
  /// data.
  /// </summary>
  public interface IWirelessData : IScannerWirelessData {
    /// <summary>
    /// Gets or sets the wireless entries.
    /// </summary>
    /// <value>The wireless entries.</value>
    SerializableCollection<IWirelessDataEntry> WirelessEntries { get; set; }
  }
}
