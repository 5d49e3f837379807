using System;
namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// Describes the API format and content of the diagnostics
  /// </summary>
  public interface IIoTestApiDiagnostics {
    /// <summary>
    /// Gets or sets the ChannelId of the diagnosis. If 0, the diagnosis refers to the whole Port, not to a specific channel.
    /// </summary>
    ushort ChannelId { get; set; }

    /// <summary>
    /// Gets or sets the slot number if the port belongs to a module.
    /// </summary>
    ushort Slot { get; set; }

    /// <summary>
    /// Gets or sets the Description of the diagnostic.
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets or sets the Details of the diagnostic.
    /// </summary>
    string Details { get; set; }

    /// <summary>
    /// Gets or sets the timestamp when the diagnostic occured.
    /// </summary>
    DateTime TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the diagnostic code.
    /// </summary>
    string Code { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is an alarm.
    /// </summary>
    bool IsAlarm { get; set; }
  }
}
