using System.ComponentModel;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.Interfaces {
  /// <summary>
  /// Adds change notification, a connection id, reset and update to the scanner remote point.
  /// </summary>
  public interface IRemotePoint : IScannerRemotePoint {
    /// <summary>
    /// This event is raised when a property has been changed in the domain of the remote point.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets or sets the connection id.
    /// </summary>
    /// <value>The connection id.</value>
    string ConnectionId { get; set; }

    /// <summary>
    /// Resets the remote point.
    /// </summary>
    void Reset();

    /// <summary>
    /// Updates the remote point with the specified chassis id.
    /// </summary>
    /// <param name="chassisId">The chassis id.</param>
    /// <param name="portId">The port id.</param>
    /// <param name="portNos">The port nos.</param>
    /// <param name="subtype">The subtype.</param>
    void Update(string chassisId, string portId, string portNos, int subtype);
  }
}
