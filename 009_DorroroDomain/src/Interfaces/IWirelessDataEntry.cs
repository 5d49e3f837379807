using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// Each entry carries its own list of values, and that list may hold several values.
  /// </summary>
  public interface IWirelessDataEntry : IScannerWirelessDataEntry {
    /// <summary>
    /// Gets or sets the wireless entry values.
    /// </summary>
    /// <value>The wireless entry values.</value>
    IList<WirelessDataEntryValue> WirelessEntryValues { get; set; }
  }
}
